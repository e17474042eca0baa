/*
 * Textures a flag mesh with an image loaded by name from Resources/FlagSprites and gives the
 * animated mesh a randomly chosen animation source. Both components are cached in Awake, so
 * SetFlag depends on Awake having run.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = System.Diagnostics.Debug;

public class FlagTextureSwitcher : MonoBehaviour {
    private MeshRenderer _flagMeshRenderer;
    private UnluckAnimatedMesh _unluckAnimatedMesh;

    public Transform[] FlagAnimationTransforms;
    
    private void Awake() {
        _flagMeshRenderer = GetComponent<MeshRenderer>();
        _unluckAnimatedMesh = GetComponent<UnluckAnimatedMesh>();
    }

    public void SetFlag(string filename) {
        Texture2D flag = Resources.Load("FlagSprites/" + filename) as Texture2D;
        _flagMeshRenderer.material.mainTexture = flag;
        _unluckAnimatedMesh.meshContainerFBX = FlagAnimationTransforms[GameManager.RandomGenerator.Next(FlagAnimationTransforms.Length)];
        _unluckAnimatedMesh.CheckIfMeshHasChanged();
    }

}
