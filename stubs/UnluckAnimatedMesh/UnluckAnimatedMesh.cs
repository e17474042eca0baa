// Stand-in for the UnluckAnimatedMesh component (mesh-sequence animation of the waving flag): a
// plain stand-in written for this project from its callers. The frames are the children of
// meshContainerFBX; the shown frame advances with the simulated clock while the component runs.
using System.Collections.Generic;
using UnityEngine;

public class UnluckAnimatedMesh : MonoBehaviour
{
    private const float FramesPerSecond = 30f;

    public Transform meshContainerFBX;

    private readonly List<Transform> _frames = new List<Transform>();
    private Transform _loadedContainer;
    private float _playedTime;
    private float _lastTime;

    /// <summary>Index of the frame shown now.</summary>
    public int Frame { get; private set; }

    /// <summary>The frame (child of meshContainerFBX) shown now; null without frames.</summary>
    public Transform CurrentFrame => _frames.Count == 0 ? null : _frames[Frame];

    /// <summary>Takes the frames of meshContainerFBX when it was changed, starting again at the first.</summary>
    public void CheckIfMeshHasChanged()
    {
        if (meshContainerFBX == _loadedContainer && _frames.Count > 0) return;
        _loadedContainer = meshContainerFBX;
        _frames.Clear();
        if (_loadedContainer != null)
            foreach (Transform child in _loadedContainer) _frames.Add(child);
        _playedTime = 0;
        _lastTime = Engine.Time;
        Frame = 0;
    }

    private void Start()
    {
        CheckIfMeshHasChanged();
    }

    private void OnEnable()
    {
        _lastTime = Engine.Time;
    }

    private void Update()
    {
        var now = Engine.Time;
        _playedTime += now - _lastTime;
        _lastTime = now;
        if (_frames.Count > 0) Frame = (int)(_playedTime * FramesPerSecond + 0.001f) % _frames.Count;
    }
}
