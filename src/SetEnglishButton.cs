/*
 * Saves English as the language and loads the game scene, first disabling the button so it can't
 * be pressed again.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetEnglishButton : MonoBehaviour {

	public void AllowSceneActivationEnglish()
	{
		GetComponent<Button>().interactable = false;
		PlayerPrefsManager.SetString(PlayerPrefsManager.PlayerPrefsKey.Language, PlayerPrefsManager.ENGLISH_KEY);
		SplashScreenHandler.Instance.LoadGameScene();
	}
}
