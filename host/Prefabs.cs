using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>The prefabs under their Resources paths.</summary>
    public static partial class Prefabs
    {
        public static void Register()
        {
            Resources.Register("Prefabs/ErrorPrefab", Engine.BuildAsset(ErrorPrefab));
            Resources.Register("Prefabs/ModalPrefab", Engine.BuildAsset(ModalPrefab));
            Resources.Register("Prefabs/LoadingPrefab", Engine.BuildAsset(LoadingPrefab));
            Resources.Register("Prefabs/SelectLanguagePrefab", Engine.BuildAsset(SelectLanguagePrefab));
            Resources.Register("Prefabs/SetUsernamePrefab", Engine.BuildAsset(SetUsernamePrefab));
            Resources.Register("Prefabs/LoginBonusOverviewPrefab", Engine.BuildAsset(LoginBonusOverviewPrefab));
            Resources.Register("Prefabs/AccountSyncPrefab", Engine.BuildAsset(AccountSyncPrefab));
        }

        /// <summary>The username panel; the input field's typing is wired to the panel's check.</summary>
        private static GameObject SetUsernamePrefab()
        {
            var panel = Ui.Add<SelectUsernamePanel>("SetUsernamePrefab", null);
            Ui.Localized("UsernameTitle", panel.transform, "Register");
            panel.NameInputField = Ui.Input("NameInputField", panel.transform);
            panel.NameInputField.onValueChanged.AddListener(panel.OnValueChanged);
            panel.ErrorMessage = Ui.Text("ErrorMessage", panel.transform);
            panel.ConfirmButton = Ui.Button("ConfirmButton", panel.transform, "OK");
            panel.ConfirmButton.interactable = false;
            panel.LoginButton = Ui.Button("LoginButton", panel.transform, "").Localized("Login");
            panel.CancelButton = Ui.Button("CancelButton", panel.transform, "").Localized("No");
            return panel.gameObject;
        }

        /// <summary>The login bonus overview: one mark a claimed day of the week.</summary>
        private static GameObject LoginBonusOverviewPrefab()
        {
            var screen = Ui.Add<LoginBonusScreen>("LoginBonusOverviewPrefab", null);
            Ui.Localized("LoginStreakTitle", screen.transform, "Login Streak");
            screen.ConfirmSymbols = new GameObject[7];
            for (var day = 0; day < 7; day++)
            {
                screen.ConfirmSymbols[day] = Ui.Image("ClaimedDay" + (day + 1), screen.transform, false).gameObject;
            }
            screen.NextLoginBonusDate = Ui.Text("NextLoginBonusDate", screen.transform);
            screen.CloseButton = Ui.Button("CloseButton", screen.transform, "").Localized("Okay");
            return screen.gameObject;
        }

        /// <summary>The popup that announces the granted login bonus.</summary>
        public static GameObject LoginBonusPopup()
        {
            var popup = Ui.Add<LoginBonusPopupController>("LoginBonusPopup", null);
            popup.CoinsText = Ui.Text("BonusCoinsText", popup.transform);
            popup.DescriptionText = Ui.Text("BonusDescriptionText", popup.transform);
            return popup.gameObject;
        }

        /// <summary>The leaderboard with its two tabs, the player's own row and the entry rows.</summary>
        public static GameObject Leaderboard()
        {
            var board = Ui.Add<LeaderboardManager>("Leaderboard", null);
            var root = board.transform;
            board.SinglePlayerButton = Ui.Button("SingleplayerTab", root, "Singleplayer");
            board.MultiplayerButton = Ui.Button("MultiplayerTab", root, "Multiplayer");
            board.CloseLeaderboardButton = Ui.Button("CloseLeaderboardButton", root, "X");
            board.SinglePlayerPanelGameObject = Ui.Object("SingleplayerPanel", root, false);
            board.SingleplayerContainerGameObject = Ui.Object("SingleplayerEntries", board.SinglePlayerPanelGameObject.transform);
            board.MultiPlayerPanelGameObject = Ui.Object("MultiplayerPanel", root, false);
            board.MultiplayerContainerGameObject = Ui.Object("MultiplayerEntries", board.MultiPlayerPanelGameObject.transform);
            board.MyScoreGameObject = Ui.Object("MyScore", root, false);
            board.MyRank = Ui.Text("MyRank", board.MyScoreGameObject.transform);
            board.MyName = Ui.Text("MyName", board.MyScoreGameObject.transform);
            board.MyScore = Ui.Text("MyScoreText", board.MyScoreGameObject.transform);
            board.LeaderboardEntryPrefab = Engine.BuildAsset(() =>
            {
                var entry = Ui.Add<LeaderboardEntry>("Entry", null);
                entry.PositionText = Ui.Text("Position", entry.transform);
                entry.UsernameText = Ui.Text("Username", entry.transform);
                entry.ScoreText = Ui.Text("Score", entry.transform);
                return entry.gameObject;
            });
            return board.gameObject;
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
