/*
 * Login bonus overview that lights one confirm symbol per claimed streak day and shows when the
 * next bonus becomes available. Missing keys fall back to zero days and a localized tomorrow
 * label. The close button plays a sound and a punch animation, then destroys the screen.
 */
using DG.Tweening;
using I2.Loc;
using PaperPlaneTools;
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LoginBonusScreen : MonoBehaviour {

    public Button CloseButton;
    public TextMeshProUGUI NextLoginBonusDate;
    public GameObject[] ConfirmSymbols;

    private void Start() {
        int loginDays = 0;
        if (PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.ClaimedLoginDays)) {
            loginDays = PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.ClaimedLoginDays);
        }

        string nextLoginDate;
        if (PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.NextLoginBonus)) {
            // The stored string holds a DateTime in binary form, and Convert.ToInt64 throws if the
            // string is not numeric.
            long nextBonusBinary = Convert.ToInt64(PlayerPrefsManager.GetString(PlayerPrefsManager.PlayerPrefsKey.NextLoginBonus));
            nextLoginDate = DateTime.FromBinary(nextBonusBinary).ToString("MM/dd/yy H:mm:ss");
        } else {
            nextLoginDate = ScriptLocalization.Tomorrow;
        }

        for (int i = 0; i < loginDays; i++) {
            // A streak longer than the symbol array stops at its end, so 9 days with 7 symbols
            // lights all 7.
            if (i >= ConfirmSymbols.Length) { break; }

            ConfirmSymbols[i].SetActive(true);
        }

        NextLoginBonusDate.text = nextLoginDate;

        CloseButton.onClick.AddListener(PunchAndClose);
    }

    private void PunchAndClose() {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        CloseButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, .3f).SetEase(Ease.InQuad).SetLoops(0).onComplete = () => { Destroy(gameObject); };
    }
}
