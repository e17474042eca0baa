// Stand-in for the I2 Localization runtime, written for this project from its callers: the current
// language (remembered in PlayerPrefs under "I2 Language"), term lookup in the one source loaded
// from the terms file, {[NAME]} parameters, relocalizing the live Localize components and the
// culture switch.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace I2.Loc
{
    /// <summary>Gives the value of a {[NAME]} parameter, or null when it has none of that name.</summary>
    public interface ILocalizationParamsManager
    {
        string GetParameterValue(string Param);
    }

    public static class LocalizationManager
    {
        private const string LanguagePrefKey = "I2 Language";
        private const string TermsAsset = "I2Languages";
        private static readonly string[] RightToLeftCodes = { "ar", "dv", "fa", "he", "ku", "ps", "ur", "yi" };

        private static bool _loadTried;
        private static string _currentLanguage;
        private static bool _changeCultureInfo;
        private static string _dataFolder;

        /// <summary>The loaded sources: the terms file, once anything has been asked.</summary>
        public static readonly List<LanguageSource> Sources = new List<LanguageSource>();

        /// <summary>Global parameter sources, asked in order by ApplyLocalizationParams.</summary>
        public static readonly List<ILocalizationParamsManager> ParamManagers = new List<ILocalizationParamsManager>();

        /// <summary>Raised when the language changes and by every LocalizeAll.</summary>
        public static event Action OnLocalizeEvent;

        /// <summary>
        /// The language name ("English", ...). At first use it is read from PlayerPrefs, or else is
        /// the first language of the terms file. Setting a known language remembers it and, if it is
        /// a change, switches and relocalizes everything; an unknown one is ignored. Empty when no
        /// terms file was found.
        /// </summary>
        public static string CurrentLanguage
        {
            get
            {
                InitializeIfNeeded();
                return _currentLanguage ?? string.Empty;
            }
            set
            {
                InitializeIfNeeded();
                if (FindLanguage(value) == null)
                {
                    Debug.Log("I2 Localization: unknown language '" + value + "'");
                    return;
                }
                PlayerPrefs.SetString(LanguagePrefKey, value);
                PlayerPrefs.Save();
                if (value == _currentLanguage)
                    return;
                _currentLanguage = value;
                ApplyCultureInfo();
                LocalizeAll(true);
            }
        }

        /// <summary>True for a right-to-left language; none of this game's languages is one.</summary>
        public static bool IsRight2Left
        {
            get
            {
                var code = LanguageCode(CurrentLanguage).Split('-')[0];
                return Array.IndexOf(RightToLeftCodes, code) >= 0;
            }
        }

        public static bool HasLanguage(string Language)
        {
            InitializeIfNeeded();
            return FindLanguage(Language) != null;
        }

        public static List<string> GetAllLanguages()
        {
            InitializeIfNeeded();
            var languages = new List<string>();
            foreach (var source in Sources)
                foreach (var name in source.LanguageNames)
                    if (!languages.Contains(name))
                        languages.Add(name);
            return languages;
        }

        /// <summary>
        /// The term's translation into the current language, or null when the term or its
        /// translation is unknown. The RTL parameters are kept for the callers; with only
        /// left-to-right languages in the terms file there is nothing to fix, so the text comes back
        /// as it is.
        /// </summary>
        public static string GetTermTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true)
        {
            InitializeIfNeeded();
            foreach (var source in Sources)
            {
                var translation = source.GetTranslation(Term, source.GetLanguageIndex(_currentLanguage));
                if (translation != null)
                    return translation;
            }
            return null;
        }

        /// <summary>Replaces each {[NAME]} with the first value that the registered ParamManagers give.</summary>
        public static void ApplyLocalizationParams(ref string translation)
        {
            ApplyLocalizationParams(ref translation, null);
        }

        /// <summary>
        /// As above, asking a Localize's own manager before the global ones. A parameter that none of
        /// them knows stays as it is.
        /// </summary>
        internal static void ApplyLocalizationParams(ref string translation, ILocalizationParamsManager local)
        {
            if (translation == null)
                return;
            var start = translation.IndexOf("{[", StringComparison.Ordinal);
            while (start >= 0)
            {
                var end = translation.IndexOf("]}", start + 2, StringComparison.Ordinal);
                if (end < 0)
                    return;
                var name = translation.Substring(start + 2, end - start - 2);
                var value = local?.GetParameterValue(name);
                for (var i = 0; value == null && i < ParamManagers.Count; i++)
                    value = ParamManagers[i].GetParameterValue(name);
                if (value == null)
                {
                    start = translation.IndexOf("{[", end + 2, StringComparison.Ordinal);
                    continue;
                }
                translation = translation.Substring(0, start) + value + translation.Substring(end + 2);
                start = translation.IndexOf("{[", start + value.Length, StringComparison.Ordinal);
            }
        }

        /// <summary>Relocalizes every enabled Localize component, then raises OnLocalizeEvent.</summary>
        public static void LocalizeAll(bool Force = false)
        {
            foreach (var localize in Localize.Enabled.ToArray())
                if (localize)
                    localize.OnLocalize(Force);
            OnLocalizeEvent?.Invoke();
        }

        /// <summary>(Re)loads the terms file as the one source.</summary>
        public static void UpdateSources()
        {
            _loadTried = true;
            Sources.Clear();
            var asset = Resources.Load(TermsAsset) as TextAsset;
            if (asset == null)
            {
                Debug.Log("I2 Localization: no terms file Resources/" + TermsAsset);
                return;
            }
            Sources.Add(LanguageSource.FromJson(asset.text));
            if (_currentLanguage != null && FindLanguage(_currentLanguage) == null)
                _currentLanguage = null;
        }

        /// <summary>When enabled, the current language's code becomes CultureInfo.CurrentCulture, now and at each switch.</summary>
        public static void EnableChangingCultureInfo(bool bEnable)
        {
            _changeCultureInfo = bEnable;
            InitializeIfNeeded();
            ApplyCultureInfo();
        }

        /// <summary>Loads the terms file once, then picks the remembered language or the first one.</summary>
        private static void InitializeIfNeeded()
        {
            if (!_loadTried)
                UpdateSources();
            // Another data folder is another device, with its own remembered language.
            if (_dataFolder != Engine.DataFolder)
            {
                _dataFolder = Engine.DataFolder;
                _currentLanguage = null;
            }
            if (_currentLanguage != null)
                return;
            var saved = PlayerPrefs.GetString(LanguagePrefKey, string.Empty);
            if (FindLanguage(saved) != null)
                _currentLanguage = saved;
            else
                foreach (var source in Sources)
                    if (_currentLanguage == null && source.LanguageNames.Count > 0)
                        _currentLanguage = source.LanguageNames[0];
            ApplyCultureInfo();
        }

        private static LanguageSource FindLanguage(string language)
        {
            foreach (var source in Sources)
                if (source.GetLanguageIndex(language) >= 0)
                    return source;
            return null;
        }

        private static string LanguageCode(string language)
        {
            var source = FindLanguage(language);
            return source == null ? string.Empty : source.LanguageCodes[source.GetLanguageIndex(language)];
        }

        private static void ApplyCultureInfo()
        {
            var code = _changeCultureInfo && _currentLanguage != null ? LanguageCode(_currentLanguage) : string.Empty;
            if (code.Length == 0)
                return;
            try
            {
                CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo(code);
            }
            catch (CultureNotFoundException)
            {
                Debug.Log("I2 Localization: no culture '" + code + "' on this system");
            }
        }
    }
}
