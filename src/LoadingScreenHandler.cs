/*
 * Runs a loading overlay whose cancel button appears only after a delay. SetupLoadingScreen must
 * be called first: it wraps the cancel action for the tween, finds the button among the direct
 * children and starts a coroutine that reveals the button after the delay. Pressing the button
 * plays a punch animation and then runs the action. DeactivateLoadingScreen stops the coroutine
 * and destroys the overlay.
 */
using DG.Tweening;
using MovementEffects;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LoadingScreenHandler : MonoBehaviour {

    private Button _cancelButton;
    private CoroutineHandle _loadingCoroutine;
    private TweenCallback _callbackFunction;

    public void SetupLoadingScreen(UnityAction cancelAction, int timeUntilCancelIsAvailable) {
        _callbackFunction = new TweenCallback(cancelAction.Invoke);

        // Setup the cancel button
        foreach (Transform child in transform) {
            if (child.GetComponent<Button>() != null) {
                _cancelButton = child.GetComponent<Button>();
            }
        }

        if (_cancelButton != null) {
            _cancelButton.onClick.AddListener(PunchAndCancel);
            _loadingCoroutine = Timing.RunCoroutine(ShowCancelButton(timeUntilCancelIsAvailable).CancelWith(gameObject));
        }
    }

    private void PunchAndCancel() {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        _cancelButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, .3f).SetEase(Ease.InQuad).SetLoops(0).onComplete = _callbackFunction;
    }

    public void DeactivateLoadingScreen() {
        Timing.KillCoroutines(_loadingCoroutine);
        Destroy(gameObject);
    }

    private IEnumerator<float> ShowCancelButton(int seconds) {
        int timer = 0;

        // With seconds = 3 the loop waits three one-second steps before showing the button, while
        // zero or less shows it at once.
        while (timer < seconds) {
            timer++;
            yield return Timing.WaitForSeconds(1);
        }
        _cancelButton.gameObject.SetActive(true);
    }
}
