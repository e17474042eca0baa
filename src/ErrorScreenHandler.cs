/*
 * Shows an error dialog with the given texts. Its confirm button plays a sound and punches its
 * scale, and only when that tween completes are the listeners removed and the dialog destroyed.
 */
using DG.Tweening;
using MovementEffects;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ErrorScreenHandler : MonoBehaviour {
    public TextMeshProUGUI Title;
    public TextMeshProUGUI Description;
    public Button ConfirmButton;

    public void SetupErrorScreen(string title, string description ) {
        // Null texts fall back to default wording.
        Title.text = title ?? "Error";
        Description.text = description ?? "Please try again later";
        ConfirmButton.onClick.AddListener(PunchAndExit);
    }

    private void PunchAndExit() {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        ConfirmButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, 0.3f).SetLoops(0).SetEase(Ease.InQuad).onComplete = ExitWindow;
    }

    private void ExitWindow() {
        ConfirmButton.onClick.RemoveAllListeners();
        Destroy(gameObject);
    }
}
