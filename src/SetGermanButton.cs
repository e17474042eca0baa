/*
 * Saves German as the language and loads the game scene, first disabling the button against repeat
 * presses.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetGermanButton : MonoBehaviour {

	public void AllowSceneActivationGerman()
	{
		GetComponent<Button>().interactable = false;
		PlayerPrefsManager.SetString(PlayerPrefsManager.PlayerPrefsKey.Language, PlayerPrefsManager.GERMAN_KEY);
		SplashScreenHandler.Instance.LoadGameScene();
	}
}
