/*
 * Saves Turkish as the language and loads the game scene, first disabling the button so it can't
 * be pressed again.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetTurkishButton : MonoBehaviour {

	public void AllowSceneActivationTurkish()
	{
		GetComponent<Button>().interactable = false;
		PlayerPrefsManager.SetString(PlayerPrefsManager.PlayerPrefsKey.Language, PlayerPrefsManager.TURKISH_KEY);
		SplashScreenHandler.Instance.LoadGameScene();
	}
}
