/*
 * Button that plays the menu sound and a punch animation, then starts the single-player game scene
 * once the animation finishes.
 */
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class StartGameButton : MonoBehaviour {

	void Start () {
        GetComponent<Button>().onClick.AddListener(PunchButton);
	}

    private void PunchButton() {
        QuizAudioPlayer.Instance.PlayMenuButtonSound();
        transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, .3f).SetEase(Ease.InQuad).SetLoops(0).onComplete = StartSingleplayerGame;
    }

    private void StartSingleplayerGame() {
        SceneManagement.StartGame();
    }
}
