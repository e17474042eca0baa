/*
 * Fills a UI Dropdown on the same GameObject with translations of the terms in _Terms. The options
 * are rebuilt once on Start, on every enable, and whenever the localization manager raises its
 * localize event. No refresh happens while this component is disabled, its object is inactive in
 * the hierarchy, or no current language is set.
 */
using UnityEngine;
using System.Collections.Generic;

namespace I2.Loc
{
    [AddComponentMenu("I2/Localization/Localize Dropdown")]
    public class LocalizeDropdown: MonoBehaviour
    {
	    public List<string> _Terms = new List<string> ();

	    public void Start()
	    {
            LocalizationManager.OnLocalizeEvent += OnLocalize;
            OnLocalize();
	    }


        public void OnDestroy()
        {
            LocalizationManager.OnLocalizeEvent -= OnLocalize;
        }

        void OnEnable()
        {
            OnLocalize();
        }

        public void OnLocalize ()
	    {
            if (!enabled || gameObject==null || !gameObject.activeInHierarchy)
                return;

		    if (string.IsNullOrEmpty(LocalizationManager.CurrentLanguage))
				    return;

		    UpdateLocalization ();
	    }

	    public void UpdateLocalization ()
	    {
		    UnityEngine.UI.Dropdown dropdown = GetComponent<UnityEngine.UI.Dropdown>();
            if (dropdown == null)
                return;

            // The old options are dropped and rebuilt in _Terms order, so option index i always
            // shows the translation of _Terms[i].
            dropdown.options.Clear();
		    foreach (string Term in _Terms)
            {
                string Translation = LocalizationManager.GetTermTranslation(Term);
			    dropdown.options.Add( new UnityEngine.UI.Dropdown.OptionData(Translation) );
            }
		    dropdown.RefreshShownValue();
	    }
    }
		
}
