/*
 * Shows an experience-gain panel: setup writes localized text, computes the start and end bar
 * fills and slides the panel in from the left. Each later step runs from the previous tween's
 * completion: a short wait, the bar fill (wrapping once through full on a level-up), a
 * three-second wait, the slide-out and destruction.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MovementEffects;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;
using I2.Loc;

public class ExperienceScreenHandler : MonoBehaviour
{
    public TextMeshProUGUI DescriptionText;
    public TextMeshProUGUI XpBarText;
    public GameObject Container;

    public Image XpBarImage;

    private void Awake()
    {
        Container.SetActive(false);
    }
    
    public void SetupExperienceWindow(int startLevel, int targetLevel, int startXp, int targetXp, int xpEarned, int matchesWon )
    {
        Tween tween;
        if (matchesWon > 1 )
        {
            // XXX and YYY are placeholders in the localized string, replaced by the XP earned and
            // the match count.
            DescriptionText.text = ScriptLocalization.You_have_earned_xp_multi.Replace("XXX", xpEarned.ToString()).Replace("YYY", matchesWon.ToString());
        }
        else
        {
            DescriptionText.text = ScriptLocalization.You_have_earned_xp.Replace("XXX", xpEarned.ToString ());
        }
        
        
        bool leveledUp = (targetLevel > startLevel);

        int initialLevelupCost = GameManager.CurrentGameState.GetLevelupCost(startLevel+1);

        int nextLevelThreshold = GameManager.CurrentGameState.GetLevelupCost();

        // Fraction of the starting level's cost already earned; for example, cost 100 and startXp
        // 40 give 1 - 60/100 = 0.4.
        float startFillAmount =  1 - (float)( initialLevelupCost - startXp )/(float)( initialLevelupCost);
        
        // Measured against the no-argument threshold, the same value shown in the bar text.
        float targetFillAmount = 1 - (float)(nextLevelThreshold - targetXp)/(float)(nextLevelThreshold);

        XpBarImage.fillAmount = startFillAmount;
        XpBarText.text = targetXp + " / " + nextLevelThreshold + " XP (+" + xpEarned + ")";
        
        Container.SetActive(true);
        // From() makes the panel start at x = -3000 and slide to its placed position.
        tween = transform.DOMove( new Vector3(-3000, 0), 0.5f ).From().SetLoops(0).SetEase(Ease.OutQuad);
        
        tween.onComplete = () =>
        {
            // CancelWith stops the coroutine if this object is destroyed first.
            Timing.RunCoroutine(ShowExperienceGain(leveledUp, targetFillAmount).CancelWith(gameObject));
        };
    }

    private IEnumerator<float> ShowExperienceGain(bool leveledUp, float targetFillAmount)
    {
        yield return Timing.WaitForSeconds(0.3f) ;

        if (leveledUp)
        {
            TweenWithLevelup ( targetFillAmount );
        }
        else
        {
            TweenWithoutLevelup ( targetFillAmount );
        }
    }
    
    private void TweenWithLevelup(float targetValue)
    {
        XpBarImage.DOFillAmount(1, 0.5f).SetLoops(0).SetEase(Ease.Linear).onComplete = () =>
        {
            // Restarts from empty for the new level, so gaining several levels still shows a
            // single wrap.
            XpBarImage.fillAmount = 0;
            XpBarImage.DOFillAmount(targetValue, 0.5f).SetLoops(0).SetEase(Ease.Linear).onComplete = () =>
            {
                Timing.RunCoroutine(WaitForDestruction().CancelWith(gameObject));
            };
        };
        
    }

    private void TweenWithoutLevelup(float targetValue)
    {
        XpBarImage.DOFillAmount(targetValue, 1).SetLoops(0).SetEase(Ease.Linear).onComplete = () =>
        {
            Timing.RunCoroutine(WaitForDestruction().CancelWith(gameObject));

        };
    }
    
    private IEnumerator<float> WaitForDestruction()
    {
        yield return Timing.WaitForSeconds(3.0f);
        
        // Slides back out to x = -3000 before destroying the panel.
        transform.DOMove( new Vector3(-3000, 0), 0.5f ).SetLoops(0).SetEase(Ease.InQuad).onComplete = () => 
        { 
            Destroy(gameObject); 
        };;
    }
}
