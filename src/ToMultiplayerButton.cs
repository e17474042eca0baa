/*
 * Button that plays a click sound and a punch animation on itself, then loads the multiplayer menu
 * scene when the animation completes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ToMultiplayerButton : MonoBehaviour {

    private Button _mpButton;

    private void Start() {
        _mpButton = GetComponent<Button>();
        _mpButton.onClick.AddListener(PunchAndGoMultiplayer);
    }

    private void PunchAndGoMultiplayer() {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        _mpButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, .3f).SetEase(Ease.InQuad).SetLoops(0).onComplete = SceneManagement.LoadMultiplayerMenu;
    }
}
