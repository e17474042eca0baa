/*
 * Popup shown after a login bonus is granted. SetupLoginBonus fills in the coin and streak text,
 * and a short punch animation then starts a three-second countdown. After the countdown the popup
 * slides up 1000 units and destroys itself.
 */
using UnityEngine;
using DG.Tweening;
using MovementEffects;
using System.Collections.Generic;
using TMPro;
using I2.Loc;

public class LoginBonusPopupController : MonoBehaviour {

    public TextMeshProUGUI CoinsText;
    public TextMeshProUGUI DescriptionText;

    public void SetupLoginBonus(int days, int coins) {
        transform.DOPunchScale(new Vector3(-0.03f, -0.03f, -0.03f), 0.4f, 7, .3f).SetEase(Ease.InQuad).SetLoops(0).onComplete =
            () => {
                Timing.RunCoroutine(CountdownToDestruction().CancelWith(gameObject));
            };

        CoinsText.text = "+" + coins;

        // A streak of exactly 1 uses the singular day label, and every other value, zero included,
        // uses the plural.
        if (days == 1) {
            DescriptionText.text = ScriptLocalization.Login_Streak + " " + days + " " + ScriptLocalization.Day + "!";
        } else {
            DescriptionText.text = ScriptLocalization.Login_Streak + " " + days + " " + ScriptLocalization.Days + "!";
        }
    }

    private IEnumerator<float> CountdownToDestruction() {
        int timer = 3;

        while (timer > 0) {
            timer--;
            yield return Timing.WaitForSeconds(1);
        }        

        // SetRelative makes the move an offset from the current position rather than a target
        // point.
        transform.DOMove(new Vector3(0, 1000), 0.5f).SetRelative().SetLoops(0).onComplete = () => {
            Destroy(gameObject);
        };
    }

}
