// Stand-in for the I2 Localization runtime, written for this project from its callers: the
// Localize component, which shows its term's translation in the TextMeshProUGUI or UI Text on its
// GameObject.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    [AddComponentMenu("I2/Localization/I2 Localize")]
    public class Localize : MonoBehaviour
    {
        /// <summary>The enabled components on active objects, which LocalizeAll relocalizes.</summary>
        internal static readonly List<Localize> Enabled = new List<Localize>();

        [SerializeField]
        private string _term;

        /// <summary>The language of the last translation written, so an unforced call can skip.</summary>
        private string _localizedLanguage;

        /// <summary>The term shown; setting it shows its translation at once.</summary>
        public string Term
        {
            get { return _term; }
            set
            {
                _term = value;
                OnLocalize(true);
            }
        }

        private void OnEnable()
        {
            if (!Enabled.Contains(this))
                Enabled.Add(this);
            OnLocalize(true);
        }

        private void OnDisable()
        {
            Enabled.Remove(this);
        }

        private void OnDestroy()
        {
            Enabled.Remove(this);
        }

        /// <summary>
        /// Writes the translation, with its {[NAME]} parameters filled from a params manager on this
        /// object and the global ones, into the text on this object. Without Force it is skipped when
        /// the language has not changed since the last write. An unknown term leaves the text as it is.
        /// </summary>
        public void OnLocalize(bool Force = false)
        {
            if (!enabled || gameObject == null || !gameObject.activeInHierarchy)
                return;
            var language = LocalizationManager.CurrentLanguage;
            if (!Force && language == _localizedLanguage)
                return;
            var translation = LocalizationManager.GetTermTranslation(_term);
            if (translation == null)
                return;
            LocalizationManager.ApplyLocalizationParams(ref translation, GetComponent<ILocalizationParamsManager>());
            var tmpText = GetComponent<TextMeshProUGUI>();
            var uiText = GetComponent<Text>();
            if (tmpText != null)
                tmpText.text = translation;
            else if (uiText != null)
                uiText.text = translation;
            else
                return;
            _localizedLanguage = language;
        }
    }
}
