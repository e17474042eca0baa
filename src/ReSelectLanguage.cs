/*
 * A click plays the click sound and a short shrinking punch tween on the button. Only when the
 * tween completes is the language selection prefab instantiated under the object tagged
 * UIContainer.
 */
using DG.Tweening;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class ReSelectLanguage : MonoBehaviour
{
    private Button _selectButton;

    // Start is called before the first frame update
    void Start()
    {
        _selectButton = GetComponent<Button>();
        _selectButton.onClick.AddListener(PunchAndSelectLanguage);
    }

    private void PunchAndSelectLanguage()
    {
        QuizAudioPlayer.Instance.PlaySecondaryButtonSound();
        _selectButton.transform.DOPunchScale(new Vector3(-0.1f, -0.1f, -0.1f), 0.4f, 7, 0.3f)
            .SetEase(Ease.InBounce).SetLoops(0).onComplete = OpenLanguageSelectScreen;
    }

    private void OpenLanguageSelectScreen()
    {
        Instantiate(Resources.Load("Prefabs/SelectLanguagePrefab", typeof(GameObject)),
            GameObject.FindGameObjectWithTag("UIContainer").transform);
    }



}
