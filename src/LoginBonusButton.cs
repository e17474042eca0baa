/*
 * Main-menu button that grants a pending login bonus and opens the bonus overview. Update polls
 * the stored BonusIsReady flag every frame. When the flag is 1, it clears the flag, records the
 * claimed streak, adds coins and shows a popup under the UIContainer-tagged object. Clicking the
 * button plays a sound and a punch animation, then opens the overview prefab.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class LoginBonusButton : MonoBehaviour {

    /// <summary>
    /// Coins granted for each day of the login streak.
    /// </summary>
    private const int CoinsPerStreakDay = 10;

    public GameObject LoginBonusPopupPrefab;

    private void Start() {
        // The child label pulses forever between its normal size and a scale of 1.07.
        GetComponentInChildren<TextMeshProUGUI>().transform.DOScale(1.07f, 0.7f).SetEase(Ease.OutQuad).SetLoops(-1, LoopType.Yoyo);
        GetComponent<Button>().onClick.AddListener(PunchButton);
    }

    private void PunchButton() {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.25f, 7, .3f).SetEase(Ease.InQuad).SetLoops(0).onComplete = OpenLoginBonusPopup;
    }

    /// <summary>
    /// A bonus that sign-in reported ready is granted once here in the main menu and marked claimed.
    /// </summary>
    private void Update() {
        if (PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.BonusIsReady) != 1) {
            return;
        }

        int days = PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.CurrentLoginDays);
        // The flag is cleared before coins are added so the next frame does not pay the bonus
        // again. For example, a 4-day streak grants 40 coins.
        PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.BonusIsReady, 0);
        PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.ClaimedLoginDays, days);
        GameManager.AddCoins(days * CoinsPerStreakDay);
        var popup = Instantiate(LoginBonusPopupPrefab, GameObject.FindGameObjectWithTag("UIContainer").transform);
        popup.GetComponent<LoginBonusPopupController>().SetupLoginBonus(days, days * CoinsPerStreakDay);
    }

    private void OpenLoginBonusPopup() {
        Instantiate(Resources.Load("Prefabs/LoginBonusOverviewPrefab", typeof(GameObject)), GameObject.FindGameObjectWithTag("UIContainer").transform);
    }
}
