using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

/// <summary>
/// Pulses its label forever and opens the login bonus overview after a press animation.
/// </summary>
public class LoginBonusButton : MonoBehaviour {

    private void Start() {
        // Yoyo with -1 loops grows to 1.07 and back every 0.7 seconds indefinitely.
        GetComponentInChildren<TextMeshProUGUI>().transform.DOScale(1.07f, 0.7f).SetEase(Ease.OutQuad).SetLoops(-1, LoopType.Yoyo);
        GetComponent<Button>().onClick.AddListener(PunchButton);
    }

    private void PunchButton() {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.25f, 7, .3f).SetEase(Ease.InQuad).SetLoops(0).onComplete = OpenLoginBonusPopup;
    }

    private void OpenLoginBonusPopup() {
        // Needs an object tagged UIContainer in the scene to parent the overview.
        Instantiate(Resources.Load("Prefabs/LoginBonusOverviewPrefab", typeof(GameObject)), GameObject.FindGameObjectWithTag("UIContainer").transform);
    }
}
