/*
 * Shows a downloading message while quiz data updates, switches to a reloading message when the
 * update succeeds, and destroys itself if the update fails. Start subscribes to two static
 * CustomEventDelegator events, and OnDestroy unsubscribes from both. A timed coroutine reveals the
 * cancel button after a delay.
 */
using I2.Loc;
using MovementEffects;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DownloadingScreenHandler : MonoBehaviour
{
    public Button CancelButton;
    public TextMeshProUGUI TitleText;
    public TextMeshProUGUI DescriptionText;

    private CoroutineHandle _waitingCoroutine;

    // Use this for initialization
    private void Start()
    {
        DisplayDownloadingInfo();
        // The coroutine waits ten times for one second, so the cancel button appears after about
        // ten seconds. CancelWith ties the coroutine to this GameObject.
        _waitingCoroutine = Timing.RunCoroutine(ShowCancelButton().CancelWith(gameObject));
        CustomEventDelegator.errorUpdatingQuizData += OnErrorUpdatingQuizData;
        CustomEventDelegator.updatedQuizData += DisplayReloadingInfo;
        CancelButton.onClick.AddListener(() => QuizdataDownloaderService.Instance.CancelDownload());
    }

    private void OnErrorUpdatingQuizData()
    {
        CustomEventDelegator.updatedQuizData -= DisplayReloadingInfo;
        Destroy(gameObject);
    }

    private void DisplayDownloadingInfo()
    {
        TitleText.text = ScriptLocalization.Downloading_data_title;
        DescriptionText.text = ScriptLocalization.Downloading_data_text;
    }

    private void DisplayReloadingInfo()
    {
        // The handler removes itself so the reloading text is set only once. Stopping the wait
        // means the cancel button is not revealed after reloading starts, unless ten seconds have
        // already passed.
        CustomEventDelegator.updatedQuizData -= DisplayReloadingInfo;
        Timing.KillCoroutines(_waitingCoroutine);
        TitleText.text = ScriptLocalization.Reloading_data_title;
        DescriptionText.text = ScriptLocalization.Reloading_data_text;
    }

    private System.Collections.Generic.IEnumerator<float> ShowCancelButton()
    {
        var waitingForSeconds = 10;
        var timer = 0;
        while (timer < waitingForSeconds)
        {
            timer++;
            yield return Timing.WaitForSeconds(1f);
        }

        CancelButton.gameObject.SetActive(true);
    }

    void OnDestroy()
    {
        CustomEventDelegator.errorUpdatingQuizData -= OnErrorUpdatingQuizData;
        CustomEventDelegator.updatedQuizData -= DisplayReloadingInfo;
    }
}
