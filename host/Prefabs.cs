/*
 * Builds the games' prefabs in code and registers nine of them under Resources paths. Register
 * calls Engine.BuildAsset on each private builder and stores the result under "Prefabs/" followed
 * by the builder's name. The public builders, DuelEntry, FriendEntry, PendingFriendEntry,
 * LoginBonusPopup and Leaderboard, are not registered here; the main menu scene builds the last
 * two itself. Most builders follow one pattern: add the controller component on a parentless root,
 * create named children under it, store them in the controller's fields and return the root's
 * GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>The prefabs under their Resources paths.</summary>
    public static partial class Prefabs
    {
        public static void Register()
        {
            // Each path is "Prefabs/" followed by the builder's name, so ModalPrefab is stored as
            // Prefabs/ModalPrefab. Engine.BuildAsset is called for every builder here, during
            // registration.
            Resources.Register("Prefabs/ErrorPrefab", Engine.BuildAsset(ErrorPrefab));
            Resources.Register("Prefabs/ModalPrefab", Engine.BuildAsset(ModalPrefab));
            Resources.Register("Prefabs/LoadingPrefab", Engine.BuildAsset(LoadingPrefab));
            Resources.Register("Prefabs/SelectLanguagePrefab", Engine.BuildAsset(SelectLanguagePrefab));
            Resources.Register("Prefabs/SetUsernamePrefab", Engine.BuildAsset(SetUsernamePrefab));
            Resources.Register("Prefabs/LoginBonusOverviewPrefab", Engine.BuildAsset(LoginBonusOverviewPrefab));
            Resources.Register("Prefabs/AccountSyncPrefab", Engine.BuildAsset(AccountSyncPrefab));
            Resources.Register("Prefabs/ExperiencePrefab", Engine.BuildAsset(ExperiencePrefab));
            Resources.Register("Prefabs/DownloadingDataPrefab", Engine.BuildAsset(DownloadingDataPrefab));
        }

        private static GameObject ExperiencePrefab()
        {
            var screen = Ui.Add<ExperienceScreenHandler>("ExperiencePrefab", null);
            // The description, bar image and bar text live under Container, so their active state
            // follows it.
            screen.Container = Ui.Object("ExperienceContainer", screen.transform);
            screen.DescriptionText = Ui.Text("ExperienceDescription", screen.Container.transform);
            screen.XpBarImage = Ui.Image("ExperienceXpBar", screen.Container.transform);
            screen.XpBarText = Ui.Text("ExperienceXpBarText", screen.Container.transform);
            return screen.gameObject;
        }

        private static GameObject DownloadingDataPrefab()
        {
            var screen = Ui.Add<DownloadingScreenHandler>("DownloadingDataPrefab", null);
            screen.TitleText = Ui.Text("DownloadingTitle", screen.transform);
            screen.DescriptionText = Ui.Text("DownloadingDescription", screen.transform);
            screen.CancelButton = Ui.Button("CancelDownloadButton", screen.transform, "").Localized("No");
            // The cancel button stays in the tree but is set inactive right after it is created.
            screen.CancelButton.gameObject.SetActive(false);
            return screen.gameObject;
        }

        /// <summary>One duel in the lists: matching, running, finished or an invitation.</summary>
        public static GameObject DuelEntry()
        {
            var duel = Ui.Add<MultiplayerChallengeObject>("Duel", null);
            var root = duel.transform;
            duel.ContextSensitiveButton = Ui.Button("DuelButton", root, "Open");

            // Matching, ActiveRound, FinishedRound and Invitation are four sibling groups under
            // the root, all created with the false flag. Each group's texts and buttons are its
            // children, so a group's active state covers all of them.
            duel.MatchingGameObject = Ui.Localized("Matching", root, "Matching", false).gameObject;

            duel.ActiveRoundGameObject = Ui.Object("ActiveRound", root, false);
            var active = duel.ActiveRoundGameObject.transform;
            duel.YourTurnGameObject = Ui.Text("YourTurn", active, "Your turn", false).gameObject;
            // The waiting label is stored in the controller's WaitinGameObject field.
            duel.WaitinGameObject = Ui.Localized("WaitingForOpponent", active, "Waiting", false).gameObject;
            duel.OpponentNameTmp = Ui.Text("OpponentName", active);
            duel.RoundTmp = Ui.Text("Round", active);
            duel.MyScoreTmp = Ui.Text("MyScore", active);
            duel.OpponentScoreTmp = Ui.Text("OpponentScore", active);

            duel.FinishedRoundGameObject = Ui.Object("FinishedRound", root, false);
            var finished = duel.FinishedRoundGameObject.transform;
            duel.WonGameObject = Ui.Text("Won", finished, "Won", false).gameObject;
            duel.LostGameObject = Ui.Text("Lost", finished, "Lost", false).gameObject;
            duel.DrawnGameObject = Ui.Text("Drawn", finished, "Drawn", false).gameObject;
            // The finished group keeps its own opponent name and scores in Fin-prefixed fields,
            // separate from the active group's texts.
            duel.FinOpponentNameTmp = Ui.Text("FinOpponentName", finished);
            duel.FinMyScoreTmp = Ui.Text("FinMyScore", finished);
            duel.FinOpponentScoreTmp = Ui.Text("FinOpponentScore", finished);
            duel.RematchButton = Ui.Button("RematchButton", finished, "").Localized("Rematch");

            duel.OpenChallengeGameObject = Ui.Object("Invitation", root, false);
            duel.ChallengeNameTmp = Ui.Text("ChallengerName", duel.OpenChallengeGameObject.transform);
            // Accept and decline use the localized Yes and No keys, the same keys
            // PendingFriendEntry uses.
            duel.AcceptButton = Ui.Button("AcceptButton", duel.OpenChallengeGameObject.transform, "").Localized("Yes");
            duel.DeclineButton = Ui.Button("DeclineButton", duel.OpenChallengeGameObject.transform, "").Localized("No");
            return duel.gameObject;
        }

        /// <summary>A friend in the friends list, with the button that challenges it.</summary>
        public static GameObject FriendEntry()
        {
            var friend = Ui.Add<FriendObject>("Friend", null);
            friend.FriendName = Ui.Text("FriendName", friend.transform);
            // The challenge caption uses the same "Play Duel" key as the main menu's multiplayer
            // button.
            friend.ChallengeButton = Ui.Button("ChallengeFriendButton", friend.transform, "").Localized("Play Duel");
            return friend.gameObject;
        }

        /// <summary>A friend request to accept or decline.</summary>
        public static GameObject PendingFriendEntry()
        {
            var pending = Ui.Add<PendingFriendObject>("PendingFriend", null);
            pending.FriendName = Ui.Text("PendingFriendName", pending.transform);
            pending.AcceptFriendButton = Ui.Button("AcceptFriendButton", pending.transform, "").Localized("Yes");
            pending.DeclineFriendButton = Ui.Button("DeclineFriendButton", pending.transform, "").Localized("No");
            return pending.gameObject;
        }

        /// <summary>The username panel; the input field's typing is wired to the panel's check.</summary>
        private static GameObject SetUsernamePrefab()
        {
            var panel = Ui.Add<SelectUsernamePanel>("SetUsernamePrefab", null);
            Ui.Localized("UsernameTitle", panel.transform, "Register");
            panel.NameInputField = Ui.Input("NameInputField", panel.transform);
            // The listener is added to the input field itself, so every change of its text is
            // passed on to the panel's OnValueChanged.
            panel.NameInputField.onValueChanged.AddListener(panel.OnValueChanged);
            panel.ErrorMessage = Ui.Text("ErrorMessage", panel.transform);
            panel.ConfirmButton = Ui.Button("ConfirmButton", panel.transform, "OK");
            // ConfirmButton starts non-interactable. Until something sets it back, Game's click
            // command reports an error for it instead of invoking it.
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
            // There are seven marks: day 0 to 6 become ClaimedDay1 to ClaimedDay7, so
            // ConfirmSymbols[0] is the first day.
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
            // The entry row is built as its own asset inside this builder and kept on the board,
            // so every call to Leaderboard also builds a new entry asset.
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
            // Unlike the downloading screen's cancel button, this one is not stored on the
            // handler, and it starts inactive.
            Ui.Button("CancelButton", loading.transform, "").Localized("No").gameObject.SetActive(false);
            return loading.gameObject;
        }

        /// <summary>One button a language: I2's SetLanguage switches the texts, the handler stores the locale.</summary>
        private static GameObject SelectLanguagePrefab()
        {
            var handler = Ui.Add<LanguagePrefabHandler>("SelectLanguagePrefab", null);
            // Each pair is a display name and a locale, in the same order as the locale array of
            // the options dropdown.
            foreach (var (language, locale) in new[] { ("English", "en_US"), ("German", "de_DE"), ("French", "fr_FR"), ("Turkish", "tr_TR"), ("Korean", "ko_KR") })
            {
                // Button names are the display name plus "Button", for example GermanButton.
                var button = Ui.Button(language + "Button", handler.transform, language);
                var setLanguage = button.gameObject.AddComponent<I2.Loc.SetLanguage>();
                // _Language gets the display name, such as "German", while the handler below is
                // given the locale, such as "de_DE".
                setLanguage._Language = language;
                // The four listeners are added in this order, so the language is applied and
                // stored before the click sound and DestroyPrefab. The lambda captures this
                // iteration's locale, so each button passes its own.
                button.onClick.AddListener(setLanguage.ApplyLanguage);
                button.onClick.AddListener(() => handler.SetLanguage(locale));
                button.onClick.AddListener(handler.PlayClickSound);
                button.onClick.AddListener(handler.DestroyPrefab);
            }
            // The close button only plays the click sound and destroys the prefab, leaving the
            // language unchanged.
            Ui.Button("CloseButton", handler.transform, "Close", handler.PlayClickSound, handler.DestroyPrefab);
            return handler.gameObject;
        }
    }
}
