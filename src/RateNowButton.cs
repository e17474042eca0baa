/*
 * Button that logs a manual rate request to analytics and then forces the rating dialog to show.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateNowButton : MonoBehaviour {

    private void Start() {
        GetComponent<Button>().onClick.AddListener(ForceRateNow);
    }

    private void ForceRateNow() {
        AnalyticsHelper.ManualRateRequest();
        PaperPlaneTools.RateBox.Instance.ForceShow();
    }
}
