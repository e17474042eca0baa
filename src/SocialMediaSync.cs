/*
 * A click plays the click sound and a short shrinking punch tween on the button. Each completed
 * tween then instantiates one AccountSyncPrefab under the object tagged UIContainer.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SocialMediaSync : MonoBehaviour
{

    private Button _socialButton;

    // Start is called before the first frame update
    private void Start()
    {
        _socialButton = GetComponent<Button>();
        _socialButton.onClick.AddListener(PunchAndOpenSocialMenu);
    }

    private void PunchAndOpenSocialMenu()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        _socialButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, 0.3f)
            .SetEase(Ease.InBounce).SetLoops(0).onComplete = () =>
            {
                Instantiate(Resources.Load("Prefabs/AccountSyncPrefab", typeof(GameObject)),
                GameObject.FindGameObjectWithTag("UIContainer").transform);
            };
    }
}
