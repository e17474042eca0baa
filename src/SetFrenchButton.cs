/*
 * Saves French as the language and loads the game scene, first disabling the button against repeat
 * presses.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetFrenchButton : MonoBehaviour {

	public void AllowSceneActivationFrench()
	{
		GetComponent<Button>().interactable = false;
		PlayerPrefsManager.SetString(PlayerPrefsManager.PlayerPrefsKey.Language, PlayerPrefsManager.FRENCH_KEY);
		SplashScreenHandler.Instance.LoadGameScene();
	}
}
