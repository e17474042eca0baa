/*
 * Options button whose label spins continuously. After a click sound and a punch animation, it
 * loads the options scene.
 */
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class OptionsButton : MonoBehaviour {

	private void Start () {
        // Each one-second loop rotates the label a further -15 degrees relative to the last, which
        // gives a steady clockwise turn.
        GetComponentInChildren<TMPro.TextMeshProUGUI>().transform.DOLocalRotate(new Vector3(0, 0, -15), 1).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental).SetRelative();
        GetComponent<Button>().onClick.AddListener(PunchButton);
    }

    private void PunchButton() {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.25f, 7, .3f).SetEase(Ease.InQuad).SetLoops(0).onComplete = OpenOptions;
    }

    private void OpenOptions() {
        SceneManagement.LoadOptionsMenu();
    }
}
