/*
 * Builds the main menu and options scenes by creating named objects under the shared UI container
 * and attaching the game's behaviour components to them. Each builder calls SceneBasics first and
 * parents every later element to the container it returns. The menu builds the leaderboard and
 * login bonus popup prefabs here and stores them on their buttons. The options scene wires its
 * language dropdown and its consent buttons directly with listeners.
 */
using GameSparks.Core;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The camera and the UI container that every scene has.</summary>
        private static Transform SceneBasics()
        {
            Ui.Object("Main Camera", null, true, "MainCamera");
            // Callers use the returned container as their canvas. The camera object is not
            // returned and has no parent.
            return Ui.Object("UIContainer", null, true, "UIContainer").transform;
        }

        /// <summary>Scene 1: the main menu.</summary>
        public static void MainMenu()
        {
            var canvas = SceneBasics();
            Ui.Text("Title", canvas, "Flag Quiz");
            // The caption is left empty and replaced by the localized "Play" key. The behaviour is
            // added to the button's own GameObject.
            Ui.Button("StartGameButton", canvas, "").Localized("Play").gameObject.AddComponent<StartGameButton>();

            var multiplayer = Ui.Button("MultiplayerButton", canvas, "").Localized("Play Duel").gameObject.AddComponent<MultiplayerButton>();
            // Both stars are children of the multiplayer button, created with the false flag and
            // stored on MultiplayerButton.
            multiplayer.Star1 = Ui.Image("Star1", multiplayer.transform, false).gameObject;
            multiplayer.Star2 = Ui.Image("Star2", multiplayer.transform, false).gameObject;

            var leaderboard = Ui.Button("LeaderboardButton", canvas, "Leaderboard").gameObject.AddComponent<LeaderboardButton>();
            // The builder is passed as a method group, and the built asset is kept on the button
            // as its prefab.
            leaderboard.LeaderboardPrefab = Engine.BuildAsset(Prefabs.Leaderboard);
            var loginBonus = Ui.Button("LoginBonusButton", canvas, "Bonus").gameObject.AddComponent<LoginBonusButton>();
            loginBonus.LoginBonusPopupPrefab = Engine.BuildAsset(Prefabs.LoginBonusPopup);
            Ui.Button("OptionsButton", canvas, "Options").gameObject.AddComponent<OptionsButton>();
            Ui.Button("AccountButton", canvas, "Account").gameObject.AddComponent<SocialMediaSync>();

            var indicator = Ui.Add<ConnectingIndicator>("ConnectingIndicator", canvas);
            indicator.TextIndicator = Ui.Text("ConnectingText", indicator.transform, "Connecting...");
        }

        /// <summary>Scene 6: the options.</summary>
        public static void OptionsMenu()
        {
            var canvas = SceneBasics();
            Ui.Button("HomeButton", canvas, "Back").gameObject.AddComponent<HomeButton>();
            Ui.Text("SoundLabel", canvas, "Mute sound");
            Ui.Toggle("SoundToggle", canvas).gameObject.AddComponent<SoundToggler>();
            Ui.Text("NotificationLabel", canvas, "Notifications");
            Ui.Toggle("NotificationToggle", canvas).gameObject.AddComponent<NotificationToggler>();
            Ui.Text("BandwidthLabel", canvas, "Low bandwidth");
            Ui.Toggle("BandwidthToggle", canvas).gameObject.AddComponent<BandwidthToggler>();
            Ui.Localized("CloudSaveLabel", canvas, "Use Cloud Save");
            Ui.Toggle("CloudSaveToggle", canvas).gameObject.AddComponent<CloudSaveToggler>();
            Ui.Button("SelectLanguageButton", canvas, "Language").gameObject.AddComponent<ReSelectLanguage>();
            // I2's SetLanguageTMPDropdown lists the languages and switches the texts; the handler stores the locale, as the language buttons do.
            var languages = Ui.Add<TMPro.TMP_Dropdown>("LanguageDropdown", canvas);
            languages.gameObject.AddComponent<I2.Loc.SetLanguageTMPDropdown>();
            var handler = languages.gameObject.AddComponent<LanguagePrefabHandler>();
            // Maps the dropdown index to a locale, in the same order as the language buttons in
            // SelectLanguagePrefab. Index 2 gives fr_FR, and a negative index such as -1 is raised
            // to 0, which gives en_US.
            languages.onValueChanged.AddListener(index => handler.SetLanguage(new[] { "en_US", "de_DE", "fr_FR", "tr_TR", "ko_KR" }[System.Math.Max(index, 0)]));
            Ui.Button("DeleteSavegameButton", canvas, "Delete savegame").gameObject.AddComponent<DeleteSavegame>();
            Ui.Button("RateNowButton", canvas, "Rate").gameObject.AddComponent<RateNowButton>();
            // GdprManager.Instance is read when the button is clicked, not when the scene is
            // built. Each of the three buttons asks for a different consent type.
            Ui.Button("GamesparksConsentButton", canvas, "Online play consent",
                () => GdprManager.Instance.AskForConsent(GdprConsentController.ConsentTypes.GamesparksRegistration));
            Ui.Button("FirebaseConsentButton", canvas, "Push consent",
                () => GdprManager.Instance.AskForConsent(GdprConsentController.ConsentTypes.FirebaseRegistration));
            Ui.Button("PlayGamesConsentButton", canvas, "Play Games consent",
                () => GdprManager.Instance.AskForConsent(GdprConsentController.ConsentTypes.PlayGamesSync));
        }
    }
}
