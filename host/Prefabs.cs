using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>The prefabs under their Resources paths.</summary>
    public static class Prefabs
    {
        public static void Register()
        {
            Resources.Register("Prefabs/ErrorPrefab", Engine.BuildAsset(ErrorPrefab));
            Resources.Register("Prefabs/ModalPrefab", Engine.BuildAsset(ModalPrefab));
            Resources.Register("Prefabs/LoadingPrefab", Engine.BuildAsset(LoadingPrefab));
            Resources.Register("Prefabs/SelectLanguagePrefab", Engine.BuildAsset(SelectLanguagePrefab));
        }

        private static GameObject ErrorPrefab()
        {
            var error = Ui.Add<ErrorScreenHandler>("ErrorPrefab", null);
            error.Title = Ui.Text("ErrorTitle", error.transform);
            error.Description = Ui.Text("ErrorDescription", error.transform);
            error.ConfirmButton = Ui.Button("ErrorConfirmButton", error.transform, "").Localized("Okay");
            return error.gameObject;
        }

        private static GameObject ModalPrefab()
        {
            var modal = Ui.Add<ModalScreenHandler>("ModalPrefab", null);
            modal.Title = Ui.Text("ModalTitle", modal.transform);
            modal.Description = Ui.Text("ModalDescription", modal.transform);
            modal.YesButton = Ui.Button("YesButton", modal.transform, "Yes");
            modal.NoButton = Ui.Button("NoButton", modal.transform, "No");
            return modal.gameObject;
        }

        private static GameObject LoadingPrefab()
        {
            var loading = Ui.Add<LoadingScreenHandler>("LoadingPrefab", null);
            Ui.Text("LoadingText", loading.transform, "Loading...");
            Ui.Button("CancelButton", loading.transform, "").Localized("No").gameObject.SetActive(false);
            return loading.gameObject;
        }

        /// <summary>One button a language: I2's SetLanguage switches the texts, the handler stores the locale.</summary>
        private static GameObject SelectLanguagePrefab()
        {
            var handler = Ui.Add<LanguagePrefabHandler>("SelectLanguagePrefab", null);
            foreach (var (language, locale) in new[] { ("English", "en_US"), ("German", "de_DE"), ("French", "fr_FR"), ("Turkish", "tr_TR"), ("Korean", "ko_KR") })
            {
                var button = Ui.Button(language + "Button", handler.transform, language);
                var setLanguage = button.gameObject.AddComponent<I2.Loc.SetLanguage>();
                setLanguage._Language = language;
                button.onClick.AddListener(setLanguage.ApplyLanguage);
                button.onClick.AddListener(() => handler.SetLanguage(locale));
                button.onClick.AddListener(handler.PlayClickSound);
                button.onClick.AddListener(handler.DestroyPrefab);
            }
            Ui.Button("CloseButton", handler.transform, "Close", handler.PlayClickSound, handler.DestroyPrefab);
            return handler.gameObject;
        }
    }
}
