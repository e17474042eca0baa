/*
 * Components that switch the active language from the UI. SetLanguage applies a fixed language
 * name, but only if the manager knows that language. SetLanguageDropdown fills a UI Dropdown with
 * all language names, selects the current one, and sets the current language from whichever option
 * the user picks.
 */
using UnityEngine;

namespace I2.Loc
{
    [AddComponentMenu("I2/Localization/SetLanguage Button")]
    public class SetLanguage : MonoBehaviour
    {
        public string _Language;

        void OnClick()
        {
            ApplyLanguage();
        }

        public void ApplyLanguage()
        {
            if (LocalizationManager.HasLanguage(_Language))
                LocalizationManager.CurrentLanguage = _Language;
        }
    }


    [AddComponentMenu("I2/Localization/SetLanguage Dropdown")]
    public class SetLanguageDropdown : MonoBehaviour
    {
        void OnEnable()
        {
		    UnityEngine.UI.Dropdown dropdown = GetComponent<UnityEngine.UI.Dropdown>();
		    if (dropdown == null) return;

		    string CurLanguage = LocalizationManager.CurrentLanguage;
		    // When no sources are present they are refreshed before languages are listed.
		    if (LocalizationManager.Sources.Count==0)
				LocalizationManager.UpdateSources();

            var languages = LocalizationManager.GetAllLanguages();

		    dropdown.ClearOptions();
		    dropdown.AddOptions( languages );
            // IndexOf gives -1 when the current language is not among the listed languages.
            dropdown.value = languages.IndexOf( CurLanguage );
            // Removing before adding keeps a single subscription when the component is enabled
            // again.
            dropdown.onValueChanged.RemoveListener(OnValueChanged);
		    dropdown.onValueChanged.AddListener(OnValueChanged);
        }

        void OnValueChanged(int index)
        {
            UnityEngine.UI.Dropdown dropdown = GetComponent<UnityEngine.UI.Dropdown>();
			// A negative index is treated as the first option and written back to the dropdown.
			if (index<0)
			{
				index = 0;
				dropdown.value = index;
			}
            // The option text is the language name itself, since the options were built from
            // GetAllLanguages.
            LocalizationManager.CurrentLanguage = dropdown.options[index].text;
        }
    }
}
