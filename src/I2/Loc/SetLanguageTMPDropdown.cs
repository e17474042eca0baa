/*
 * Does for a TextMeshPro TMP_Dropdown what SetLanguageDropdown does for the UI Dropdown. On enable
 * it lists every language, selects the current one, and subscribes to value changes. Each later
 * selection sets the current language from the chosen option's text.
 */
using UnityEngine;
using I2.Loc;
using TMPro;

namespace I2.Loc
{
    [AddComponentMenu("I2/Localization/SetLanguage TMP Dropdown")]
    public class SetLanguageTMPDropdown : MonoBehaviour
    {
        void OnEnable()
        {
            TMP_Dropdown dropdown = GetComponent<TMP_Dropdown>();
            if (dropdown == null) return;

            string CurLanguage = LocalizationManager.CurrentLanguage;
            // When no sources are present they are refreshed before languages are listed.
            if (LocalizationManager.Sources.Count == 0)
                LocalizationManager.UpdateSources();

            var languages = LocalizationManager.GetAllLanguages();

            dropdown.ClearOptions();
            dropdown.AddOptions(languages);
            // IndexOf gives -1 when the current language is not among the listed languages.
            dropdown.value = languages.IndexOf(CurLanguage);
            // Removing first keeps the handler from being attached twice across repeated enables.
            dropdown.onValueChanged.RemoveListener(OnValueChanged);
            dropdown.onValueChanged.AddListener(OnValueChanged);
        }

        void OnValueChanged(int index)
        {
            TMP_Dropdown dropdown = GetComponent<TMP_Dropdown>();
            // A negative index falls back to the first option and is also written back to the
            // dropdown.
            if (index < 0)
            {
                index = 0;
                dropdown.value = index;
            }
            LocalizationManager.CurrentLanguage = dropdown.options[index].text;
        }
    }
}
