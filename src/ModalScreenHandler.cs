/*
 * Dialog that shows either yes/no buttons or a single confirm button. SetUpModal fills in the
 * texts and wires the buttons. Each press plays a sound and a punch animation, and the stored
 * action runs when the animation completes. Only the default confirm path removes listeners and
 * destroys the dialog itself. With custom actions, closing is left to the caller, which can use
 * RemoveListeners.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Events;
using TMPro;
using I2.Loc;

public class ModalScreenHandler : MonoBehaviour {

    public Button YesButton;
    public Button NoButton;

    public TextMeshProUGUI Title;
    public TextMeshProUGUI Description;

    /// <summary>
    /// Action run after the YES punch. In confirm mode it holds the custom confirm action.
    /// </summary>
    private UnityAction _yesAction;
    private UnityAction _noAction;

    public void SetUpModal(string title, string description, UnityAction yesAction = null, UnityAction noAction = null, bool confirmMode = false, UnityAction confirmAction = null, string yesText = "", string noText = "") {
        Title.text = title;
        Description.text = description;

        if (confirmMode) {
            // Use the confirm button instead of the YES and NO buttons, this determines the amount of actions needed
            NoButton.gameObject.SetActive(false);
            YesButton.GetComponentInChildren<TextMeshProUGUI>().text = ScriptLocalization.Okay;

            // Without a custom action, the OK button only closes the dialog.
            if (confirmAction == null) {
                YesButton.onClick.AddListener(PunchAndConfirm);
            } else {
                _yesAction = confirmAction;
                YesButton.onClick.AddListener(PunchAndConfirmCustom);
            }
        } else {
            // An empty string selects the localized default label, and any other text, including
            // whitespace, is used as given.
            YesButton.GetComponentInChildren<TextMeshProUGUI>().text = (yesText.Equals(string.Empty) ? ScriptLocalization.Yes : yesText);
            NoButton.GetComponentInChildren<TextMeshProUGUI>().text = (noText.Equals(string.Empty) ? ScriptLocalization.No : noText);

            _yesAction = yesAction;
            YesButton.onClick.AddListener(PunchAndConfirmCustom);
            _noAction = noAction;
            NoButton.onClick.AddListener(PunchAndCancelCustom);
        }
    }

    private void PunchAndConfirm() {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        YesButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, .3f).SetEase(Ease.InQuad).SetLoops(0).onComplete = () => {
            RemoveListeners();
            Destroy(gameObject);
        };
    }

    private void PunchAndConfirmCustom() {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        // The method group is turned into a delegate when the click happens, so the _yesAction
        // stored at that moment runs once the punch ends.
        YesButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, .3f).SetEase(Ease.InQuad).SetLoops(0).onComplete = _yesAction.Invoke;
    }

    private void PunchAndCancelCustom() {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        NoButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, .3f).SetEase(Ease.InQuad).SetLoops(0).onComplete = _noAction.Invoke;
    }

    /// <summary>
    /// Clears every listener on both buttons, including any that were added outside this class.
    /// </summary>
    public void RemoveListeners() {
        YesButton.onClick.RemoveAllListeners();
        NoButton.onClick.RemoveAllListeners();
    }

}
