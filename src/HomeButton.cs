/*
 * Clicking the attached button plays a sound and a shrinking punch, then returns to the main menu.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class HomeButton : MonoBehaviour
{
    private Button _homeButton;

    private void Start()
    {
        _homeButton = GetComponent<Button>();
        _homeButton.onClick.AddListener(PunchAndGoHome);
    }


    private void PunchAndGoHome()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        
        // The menu loads only once this 0.4-second tween finishes, so the punch is seen first.
        _homeButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, 0.3f)
            .SetEase(Ease.InQuad).SetLoops(0)
            .onComplete = SceneManagement.LoadMainMenu;
    }
}
