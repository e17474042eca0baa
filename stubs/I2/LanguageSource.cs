// Stand-in for the I2 Localization runtime, written for this project from its callers: a source of
// terms, read from the terms file src/Resources/I2Languages.json
// ({"languages":[{"name":..,"code":..}],"terms":{"Term":["first language",..]}}).
using System.Collections.Generic;
using System.Text.Json;

namespace I2.Loc
{
    public class LanguageSource
    {
        /// <summary>Language names ("English", ...) in the order of each term's translations.</summary>
        internal readonly List<string> LanguageNames = new List<string>();

        /// <summary>Language codes ("en", ...), by the same index as LanguageNames.</summary>
        internal readonly List<string> LanguageCodes = new List<string>();

        internal readonly Dictionary<string, string[]> Terms = new Dictionary<string, string[]>();

        /// <summary>A source from JSON in the terms file's format; besides the terms file, a test may add one to LocalizationManager.Sources.</summary>
        public static LanguageSource FromJson(string json)
        {
            var source = new LanguageSource();
            using (var document = JsonDocument.Parse(json))
            {
                var root = document.RootElement;
                foreach (var language in root.GetProperty("languages").EnumerateArray())
                {
                    source.LanguageNames.Add(language.GetProperty("name").GetString());
                    source.LanguageCodes.Add(language.GetProperty("code").GetString());
                }
                foreach (var term in root.GetProperty("terms").EnumerateObject())
                {
                    var translations = new List<string>();
                    foreach (var translation in term.Value.EnumerateArray())
                        translations.Add(translation.ValueKind == JsonValueKind.String ? translation.GetString() : null);
                    source.Terms[term.Name] = translations.ToArray();
                }
            }
            return source;
        }

        internal int GetLanguageIndex(string language)
        {
            return language == null ? -1 : LanguageNames.IndexOf(language);
        }

        /// <summary>Null when the term or its translation into that language is missing.</summary>
        internal string GetTranslation(string term, int languageIndex)
        {
            string[] translations;
            if (term == null || languageIndex < 0 || !Terms.TryGetValue(term, out translations) || languageIndex >= translations.Length)
                return null;
            return translations[languageIndex];
        }
    }
}
