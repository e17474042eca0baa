/*
 * Reward popup. SetupRewardDisplay plays the achievement sound, fills in the title, description
 * and image, and starts a punch animation. When the animation completes, a three-second display
 * begins, after which the popup slides up 1000 units and destroys itself.
 */
using DG.Tweening;
using MovementEffects;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class RewardScreenHandler : MonoBehaviour {
    public TextMeshProUGUI TitleText;
    public TextMeshProUGUI DescriptionText;
    public Image RewardImage;

    public void SetupRewardDisplay(string title, string description, Sprite imageSprite, float desiredImageHeight = 0f) {
        transform.DOPunchScale(new Vector3(-0.03f, -0.03f, -0.03f), 0.4f, 7, .3f).SetEase(Ease.InQuad).SetLoops(0).onComplete =
            () => {
                Timing.RunCoroutine(DisplayReward().CancelWith(gameObject));
            };

        QuizAudioPlayer.Instance.PlayAchievementSound();

        TitleText.text = title;
        DescriptionText.text = description;

        RewardImage.sprite = imageSprite;

        // A height of zero or less keeps the image's existing size. Otherwise only the height
        // changes and the current width is kept.
        if (desiredImageHeight > 0) {
            RewardImage.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(RewardImage.gameObject.GetComponent<RectTransform>().sizeDelta.x, desiredImageHeight);
        }
    }

    private IEnumerator<float> DisplayReward() {
        int displayTime = 3;

        while (displayTime > 0) {
            displayTime--;
            yield return Timing.WaitForSeconds(1);
        }

        transform.DOMove(new Vector3(0, 1000, 0), 0.5f).SetLoops(0).SetRelative().onComplete = () => {
            Destroy(gameObject);
        };
    }
}
