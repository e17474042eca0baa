/*
 * Saves English as the language setting; it loads no scene and disables nothing.
 */
using UnityEngine;

public class SetLanguageButton : MonoBehaviour {

	public void AllowSceneActivation()
	{
		PlayerPrefsManager.SetString(PlayerPrefsManager.PlayerPrefsKey.Language, PlayerPrefsManager.ENGLISH_KEY);
	}
}
