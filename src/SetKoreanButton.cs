/*
 * Saves Korean as the language and loads the game scene, first disabling the button against repeat
 * presses.
 */
using UnityEngine;
using UnityEngine.UI;

public class SetKoreanButton : MonoBehaviour {

	public void AllowSceneActivationKorean()
	{
		GetComponent<Button>().interactable = false;
		PlayerPrefsManager.SetString(PlayerPrefsManager.PlayerPrefsKey.Language, PlayerPrefsManager.KOREAN_KEY);
		SplashScreenHandler.Instance.LoadGameScene();
	}
}
