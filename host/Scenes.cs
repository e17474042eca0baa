/*
 * Registers the builder of each scene under its build index, 0 to 6, then registers the prefabs,
 * and builds scene 0. SplashScreen creates the persistent managers as root objects. It then gives
 * the multiplayer manager, audio player, popup manager and GDPR manager the objects they refer to.
 * Last, it builds the splash canvas with a loading text, an inactive language panel and an
 * inactive GDPR gate. The private helpers build the parts: language buttons, the gate's three
 * panels, the rating prompt and the consent popup template. Each helper wires its buttons to
 * methods of components created alongside them.
 */
using I2.Loc;
using InGameAudio;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The scenes by build index, in the order of SceneManagement's enum, and the prefabs under their
    /// Resources paths.
    /// </summary>
    public static partial class Scenes
    {
        public static void Register()
        {
            Engine.RegisterScene(0, SplashScreen);
            Engine.RegisterScene(1, MainMenu);
            Engine.RegisterScene(2, SingleplayerGame);
            Engine.RegisterScene(3, MultiplayerMenu);
            Engine.RegisterScene(4, MultiplayerOverview);
            Engine.RegisterScene(5, MultiplayerGame);
            Engine.RegisterScene(6, OptionsMenu);
            Prefabs.Register();
        }

        /// <summary>Scene 0: the persistent managers, the language buttons and the GDPR gate.</summary>
        public static void SplashScreen()
        {
            // Within this scene, this is the only object created with the MainCamera tag.
            Ui.Object("Main Camera", null, true, "MainCamera");
            Ui.Object("ZPlayerPrefStarter", null).AddComponent<ZPlayerPrefStarter>();
            Ui.Object("GameManager", null).AddComponent<GameManager>();
            Ui.Object("SceneManagement", null).AddComponent<SceneManagement>();
            Ui.Object("CustomEventDelegator", null).AddComponent<CustomEventDelegator>();
            Ui.Object("HeyzapStarter", null).AddComponent<HeyzapStarter>();
            Ui.Object("GooglePlayController", null).AddComponent<GooglePlayController>();
            Ui.Object("GSAuthentication", null).AddComponent<GSAuthentication>();
            var multiplayer = Ui.Add<MultiplayerGameManager>("MultiplayerGameManager", null);
            // The three entry objects are built through Engine.BuildAsset from the prefab entries
            // registered in Register, then assigned to the manager's fields.
            multiplayer.BigMultiplayerChallengeGameObject = Engine.BuildAsset(Prefabs.DuelEntry);
            multiplayer.MultiplayerGameFriendGameObject = Engine.BuildAsset(Prefabs.FriendEntry);
            multiplayer.MultiplayerGamePendingFriendGameObject = Engine.BuildAsset(Prefabs.PendingFriendEntry);
            Ui.Object("QuizdataDownloaderService", null).AddComponent<QuizdataDownloaderService>();
            Ui.Object("ImageDownloaderService", null).AddComponent<ImageDownloaderService>();

            var audio = Ui.Add<QuizAudioPlayer>("QuizAudioPlayer", null);
            // The audio groups and nodes are plain objects created with a name only; nothing else
            // is set on them here.
            audio.BackgroundMusic = new InMusicGroup { name = "BackgroundMusic" };
            audio.MenuButtonAudioNode = new InAudioNode { name = "MenuButton" };
            audio.TimerAudioNode = new InAudioNode { name = "Timer" };
            audio.AchievementAudioNode = new InAudioNode { name = "Achievement" };

            var popups = Ui.Add<PopupManager>("PopupManager", null);
            // The achievement popup starts inactive under PopupManager, so its title and text stay
            // hidden until it is activated.
            popups.AchievementPopup = Ui.Object("AchievementPopup", popups.transform, false);
            popups.AchievementTitle = Ui.Text("AchievementTitle", popups.AchievementPopup.transform);
            popups.AchievementText = Ui.Text("AchievementText", popups.AchievementPopup.transform);
            var rateBox = popups.gameObject.AddComponent<RateBoxAdapterAssigner>();
            // The rating prompt is built as an active child of the popup manager, and that same
            // object is handed to RateBoxAdapterAssigner.
            rateBox.RateMePrefabGameObject = RatePrompt(popups.transform);

            var gdpr = Ui.Add<GdprManager>("GdprManager", null);
            // ConsentPopup is passed as a builder, and the GdprConsentController of the built
            // object becomes the manager's popup template.
            gdpr.ConsentPopupPrefab = Engine.BuildAsset(ConsentPopup).GetComponent<GdprConsentController>();

            // UIContainer is itself a tagged root and the parent of the splash UI objects below.
            var canvas = Ui.Object("UIContainer", null, true, "UIContainer").transform;
            var splash = Ui.Add<SplashScreenHandler>("SplashScreen", canvas);
            splash.LoadingGameObject = Ui.Object("Loading", canvas);
            // Loading is the only one of the three splash panels created active; the language
            // panel and the GDPR gate start hidden.
            Ui.Text("LoadingText", splash.LoadingGameObject.transform, "...");

            splash.LanguageSelectGameObject = Ui.Object("LanguageSelect", canvas, false);
            var languages = splash.LanguageSelectGameObject.transform;
            // Each language button gets two listeners. LanguageButton adds ApplyLanguage first,
            // then Wire adds the scene activation method, so a click sets the language before it
            // allows scene activation.
            Wire<SetEnglishButton>(LanguageButton("EnglishButton", languages, "English"), b => b.AllowSceneActivationEnglish);
            Wire<SetGermanButton>(LanguageButton("GermanButton", languages, "German"), b => b.AllowSceneActivationGerman);
            Wire<SetFrenchButton>(LanguageButton("FrenchButton", languages, "French"), b => b.AllowSceneActivationFrench);
            Wire<SetTurkishButton>(LanguageButton("TurkishButton", languages, "Turkish"), b => b.AllowSceneActivationTurkish);
            Wire<SetKoreanButton>(LanguageButton("KoreanButton", languages, "Korean"), b => b.AllowSceneActivationKorean);

            splash.GdprGameObject = Ui.Object("GdprGate", canvas, false);
            GdprGate(splash.GdprGameObject.AddComponent<GdprGateController>());
        }

        /// <summary>A language button: I2's SetLanguage switches the texts, the game's button stores the locale.</summary>
        private static Button LanguageButton(string name, Transform parent, string language)
        {
            // The visible label is the language string passed in, the same string stored in
            // _Language.
            var button = Ui.Button(name, parent, language);
            var setLanguage = button.gameObject.AddComponent<SetLanguage>();
            setLanguage._Language = language;
            button.onClick.AddListener(setLanguage.ApplyLanguage);
            return button;
        }

        /// <summary>
        /// Adds a new T component to the button's object and registers the action that target picks
        /// from that new instance, so the listener is bound to this component and not to any other
        /// T.
        /// </summary>
        private static void Wire<T>(Button button, System.Func<T, UnityEngine.Events.UnityAction> target) where T : Component, new()
        {
            button.onClick.AddListener(target(button.gameObject.AddComponent<T>()));
        }

        private static void GdprGate(GdprGateController gate)
        {
            gate.AgeOfGdprChild = 16;
            gate.AgeOfCoppaChild = 13;

            // The region, age and policy panels all start inactive under the gate, which is
            // inactive too; a panel shows only when both it and the gate are active.
            gate.AreaInfo = Ui.Object("AreaInfo", gate.transform, false);
            Ui.Text("RegionQuestion", gate.AreaInfo.transform, "EU?");
            gate.NonEuToggle = Ui.Toggle("NonEuToggle", gate.AreaInfo.transform);
            gate.EuToggle = Ui.Toggle("EuToggle", gate.AreaInfo.transform);
            // Passing gate.ConfirmRegionSelection binds the listener to this gate instance, and
            // the same holds for the age and policy confirm buttons.
            gate.LocationConfirmButton = Ui.Button("LocationConfirmButton", gate.AreaInfo.transform, "OK", gate.ConfirmRegionSelection);

            gate.AgeInfo = Ui.Object("AgeInfo", gate.transform, false);
            gate.AgeQuestion = Ui.Text("AgeQuestion", gate.AgeInfo.transform);
            gate.YoungerToggle = Ui.Toggle("YoungerToggle", gate.AgeInfo.transform);
            gate.OlderToggle = Ui.Toggle("OlderToggle", gate.AgeInfo.transform);
            gate.AgeConfirmButton = Ui.Button("AgeConfirmButton", gate.AgeInfo.transform, "OK", gate.ConfirmAgeSelection);

            gate.PrivacyPolicy = Ui.Object("PrivacyPolicy", gate.transform, false);
            var policy = gate.PrivacyPolicy.transform;
            // The policy link gets its own ReadPrivacyPolicy component, so this button does not go
            // through the gate controller.
            Wire<ReadPrivacyPolicy>(Ui.Button("ReadPrivacyPolicyButton", policy, "Privacy Policy"), r => r.GoToPrivacyPolicy);
            gate.AcceptPolicy = Ui.Toggle("AcceptPolicy", policy);
            gate.PolicyConfirmButton = Ui.Button("PolicyConfirmButton", policy, "OK", gate.AgreeToPrivacyPolicy);
        }

        /// <summary>The rating prompt that RateBox shows through RatePrefabHandler; its buttons give the answer.</summary>
        private static GameObject RatePrompt(Transform parent)
        {
            var prompt = Ui.Add<RatePrefabHandler>("RatePrompt", parent);
            // The title, the message and the three button labels are created empty and get their
            // text only from the Localize terms.
            Ui.Localized("RateTitle", prompt.transform, "Rate_title");
            Ui.Localized("RateMessage", prompt.transform, "Rate_message");
            // RateBox.Instance is read while these delegates are built, so it must already exist
            // when SplashScreen runs; if it is null, building the delegate throws here.
            Ui.Button("RateYesButton", prompt.transform, "", PaperPlaneTools.RateBox.Instance.Rate).Localized("Rate_yes");
            Ui.Button("RateLaterButton", prompt.transform, "", PaperPlaneTools.RateBox.Instance.RemindLater).Localized("Rate_later");
            Ui.Button("RateNoButton", prompt.transform, "", PaperPlaneTools.RateBox.Instance.Never).Localized("Rate_no");
            return prompt.gameObject;
        }

        /// <summary>The consent popup that GdprManager copies for each question.</summary>
        private static GameObject ConsentPopup()
        {
            // Built as a root object with two views: MainContainer holds the question, and
            // DenyContainer holds the follow-up shown before a denial.
            var consent = Ui.Add<GdprConsentController>("GdprConsentPopup", null);
            consent.MainContainer = Ui.Object("MainContainer", consent.transform);
            consent.ConsentQuestionText = Ui.Text("ConsentQuestionText", consent.MainContainer.transform);
            consent.AcceptToggle = Ui.Toggle("AcceptToggle", consent.MainContainer.transform);
            // OK grants consent, while the first No only calls TryDenyConsent. The final denial is
            // ConfirmDenyButton inside DenyContainer, which starts inactive.
            consent.ConfirmConsent = Ui.Button("ConfirmConsent", consent.MainContainer.transform, "OK", consent.GrantConsent);
            Ui.Button("DenyConsentButton", consent.MainContainer.transform, "No", consent.TryDenyConsent);
            consent.DenyContainer = Ui.Object("DenyContainer", consent.transform, false);
            consent.DenyQuestionText = Ui.Text("DenyQuestionText", consent.DenyContainer.transform);
            Ui.Button("ReturnToQuestionButton", consent.DenyContainer.transform, "Back", consent.ReturnToQuestion);
            Ui.Button("ConfirmDenyButton", consent.DenyContainer.transform, "No", consent.DenyConsent);
            return consent.gameObject;
        }
    }
}
