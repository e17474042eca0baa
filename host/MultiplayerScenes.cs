/*
 * Builds the duel scenes: the duel list menu, the overview of one duel and the question screen of
 * a turn. Each builder starts from SceneBasics, creates named objects and stores them in fields of
 * the scene's controller components. In the menu, the panels, headers and three view toggles are
 * cross-wired, so each toggle holds every panel and header it switches between. The overview and
 * game builders fill fixed-size arrays, six rounds and four answer buttons, whose sizes are tied
 * to their loops.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>Scene 3: the duels, invitations, finished duels and friends.</summary>
        public static void MultiplayerMenu()
        {
            var canvas = SceneBasics();
            // The watcher gets its own root object with no parent, outside the UI container.
            Ui.Object("ExperienceWatcher", null).AddComponent<ExperienceWatcher>();
            Ui.Button("HomeButton", canvas, "Back").gameObject.AddComponent<HomeButton>();

            var duelsHeader = Ui.Text("DuelsHeader", canvas, "Duels").gameObject;
            // The headers mirror their panels. The duels header and ChallengesPanel omit the false
            // flag, while the invitations, finished and friends headers and panels all pass it.
            var invitationsHeader = Ui.Text("InvitationsHeader", canvas, "Invitations", false).gameObject;
            var finishedHeader = Ui.Text("FinishedHeader", canvas, "Finished duels", false).gameObject;
            var friendsHeader = Ui.Text("FriendsHeader", canvas, "Friends", false).gameObject;

            var findDuel = Ui.Object("FindDuelPanel", canvas);
            // DuelsHint sits directly on the canvas, not inside a panel, so it can be switched on
            // its own. The invitations toggle uses it as its active object.
            var duelsHint = Ui.Text("DuelsHint", canvas, "Your turn first, then the opponents' turns.").gameObject;
            var invitations = Ui.Object("InvitationsPanel", canvas, false);
            Ui.Text("InvitationsHint", invitations.transform, "Invitations come first in the list.");
            var challengesPanel = Ui.Object("ChallengesPanel", canvas);
            var challenges = Ui.Add<UniversalChallengesContainerUpdater>("Challenges", challengesPanel.transform);
            // PlayGameButton lives under FindDuelPanel but is handed to the challenges updater, so
            // that button sits outside the updater's own subtree.
            challenges.PlayGameButton = Ui.Button("PlayGameButton", findDuel.transform, "");

            var alternative = Ui.Add<AlternativeUIHandler>("AlternativeUI", canvas);
            alternative.FinishedMatchesGameObject = Ui.Object("FinishedPanel", canvas, false);
            // The finished and friends buttons and counters are children of the AlternativeUI
            // object, while each back button lives inside the panel it belongs to.
            alternative.FinishedMatchesButton = Ui.Button("FinishedMatchesButton", alternative.transform, "Finished");
            Ui.Text("FinishedCounter", alternative.transform).gameObject.AddComponent<FinishedGamesCounter>();
            alternative.FinishedMatchesBackButton = Ui.Button("FinishedBackButton", alternative.FinishedMatchesGameObject.transform, "Back");
            // The finished container gets the same handler instance, which gives it a reference
            // back to AlternativeUI.
            Ui.Add<FinishedChallengesContainerUpdater>("FinishedChallenges", alternative.FinishedMatchesGameObject.transform).UiHandler = alternative;

            alternative.FriendsGameObject = Ui.Object("FriendsPanel", canvas, false);
            var friendsPanel = alternative.FriendsGameObject.transform;
            alternative.FriendsButton = Ui.Button("FriendsButton", alternative.transform, "Friends");
            Ui.Text("FriendRequestCounter", alternative.transform).gameObject.AddComponent<PendingFriendsCounter>();
            alternative.FriendsBackButton = Ui.Button("FriendsBackButton", friendsPanel, "Back");
            var friends = Ui.Add<FriendsContainerUpdater>("Friends", friendsPanel);
            // The friends container also points back to AlternativeUI. Its name field, error text
            // and add button are siblings of it in the friends panel, not its children.
            friends.UiHandler = alternative;
            friends.FriendNameInputField = Ui.Input("FriendNameInputField", friendsPanel);
            friends.FriendErrorText = Ui.Text("FriendErrorText", friendsPanel);
            friends.AddFriendButton = Ui.Button("AddFriendButton", friendsPanel, "Add friend");

            // The view toggles: each shows its panel with its header and hides the others; the duel
            // list shows the invitations first, so their view keeps the list and changes the hints.
            var toggleFinished = Ui.Button("ToggleFinishedButton", canvas, "Finished").gameObject.AddComponent<ToggleFinishedButton>();
            // Each slot takes a panel together with its own header. A panel and its header must be
            // changed as a pair, or a view would show one panel under another's title.
            toggleFinished.FinishedGamesGameObject = alternative.FinishedMatchesGameObject;
            toggleFinished.FinishedHeader = finishedHeader;
            toggleFinished.ActiveGameObject = challengesPanel;
            toggleFinished.ActiveHeader = duelsHeader;
            toggleFinished.WaitingGameObject = invitations;
            toggleFinished.WaitingHeader = invitationsHeader;
            toggleFinished.FriendsGameObject = alternative.FriendsGameObject;
            toggleFinished.FriendsHeader = friendsHeader;

            var toggleInvitations = Ui.Button("ToggleInvitationsButton", canvas, "Invitations").gameObject.AddComponent<ToggleInvitationsButton>();
            // Its finished and friends slots hold the same panel and header objects as the
            // finished toggle's.
            toggleInvitations.InvitationsGameObject = invitations;
            toggleInvitations.WaitingHeader = invitationsHeader;
            toggleInvitations.ActiveGameObject = duelsHint;
            toggleInvitations.ActiveHeader = duelsHeader;
            toggleInvitations.FinishedGameObject = alternative.FinishedMatchesGameObject;
            toggleInvitations.FinishedHeader = finishedHeader;
            toggleInvitations.FriendsGameObject = alternative.FriendsGameObject;
            toggleInvitations.FriendsHeader = friendsHeader;

            // This toggle's first slot takes the friends panel, so it switches between the friends
            // and the duels.
            var toggleFriends = Ui.Button("ToggleFriendsButton", canvas, "Friends").gameObject.AddComponent<ToggleFriendsButton>();
            toggleFriends.FinishedGamesGameObject = alternative.FriendsGameObject;
            toggleFriends.FinishedHeader = friendsHeader;
            toggleFriends.ActiveGameObject = challengesPanel;
            toggleFriends.ActiveHeader = duelsHeader;
            toggleFriends.WaitingGameObject = invitations;
            toggleFriends.WaitingHeader = invitationsHeader;
            // The last slot gets the finished panel and its header in turn, so the four panels are
            // still each assigned once.
            toggleFriends.FriendsGameObject = alternative.FinishedMatchesGameObject;
            toggleFriends.FriendsHeader = finishedHeader;
        }

        /// <summary>Scene 4: the overview of one duel, its six rounds and both players' answers.</summary>
        public static void MultiplayerOverview()
        {
            var canvas = SceneBasics();
            Ui.Button("BackButton", canvas, "Back").gameObject.AddComponent<ToMultiplayerButton>();
            var overview = Ui.Add<MultiplayerMatchOverviewController>("MatchOverview", canvas);
            var root = overview.transform;
            overview.PlayerNameText = Ui.Text("PlayerName", root);
            overview.PlayerRankText = Ui.Text("PlayerRank", root);
            overview.PlayerRankedBorderImage = Ui.Image("PlayerBorder", root);
            overview.OpponentNameText = Ui.Text("OpponentName", root);
            overview.OpponentRankText = Ui.Text("OpponentRank", root);
            overview.OpponentRankedBorderImage = Ui.Image("OpponentBorder", root);
            overview.ScoreTMP = Ui.Text("Score", root);
            // The three arrays are sized 6 to match the loop below, so changing the round count
            // means changing all four numbers together.
            overview.QuizModeTexts = new TextMeshProUGUI[6];
            overview.PlayerChoiceTexts = new TextMeshProUGUI[6];
            overview.OpponentChoiceTexts = new TextMeshProUGUI[6];
            for (var i = 0; i < 6; i++)
            {
                // Round objects are named Round1 to Round6 while i runs from 0 to 5, so
                // QuizModeTexts[2] is the Mode text of Round3. Every round reuses the same three
                // child names, told apart only by their parent.
                var round = Ui.Object("Round" + (i + 1), root).transform;
                overview.QuizModeTexts[i] = Ui.Text("Mode", round);
                overview.PlayerChoiceTexts[i] = Ui.Text("PlayerAnswer", round);
                overview.OpponentChoiceTexts[i] = Ui.Text("OpponentAnswer", round);
            }
            // The gradients are created with new and only given a name. No colours are set on them
            // here.
            overview.CorrectColorGradient = new TMP_ColorGradient { name = "Correct" };
            overview.WrongColorGradient = new TMP_ColorGradient { name = "Wrong" };
            overview.DoActionButton = Ui.Button("DoActionButton", root, "");
            // Both action buttons get an Image added after creation, as do the hint and answer
            // buttons in the game scene.
            overview.DoActionButton.gameObject.AddComponent<Image>();
            overview.LeaveChallengeButton = Ui.Button("LeaveChallengeButton", root, "Leave");
            overview.LeaveChallengeButton.gameObject.AddComponent<Image>();
        }

        /// <summary>Scene 5: one turn of a duel, three questions.</summary>
        public static void MultiplayerGame()
        {
            var canvas = SceneBasics();
            // The quiz manager and the background are root objects with no parent. Only the
            // on-screen UI goes under the canvas.
            var quiz = Ui.Add<MultiplayerQuizGameManager>("MultiplayerQuizGameManager", null);
            var background = Ui.Add<SpriteRenderer>("Background", null);
            quiz.BackgroundImage = background;
            // One SpriteRenderer fills both background fields, so they refer to the same
            // component.
            quiz.BackgroundSpriteRenderer = background;
            quiz.FlagTextureSwitcher = Flag();

            quiz.TimeLeftText = Ui.Text("TimeLeftText", canvas);
            quiz.TimeLeftFillbar = Ui.Image("TimeLeftFillbar", canvas);
            quiz.CountdownText = Ui.Text("CountdownText", canvas, "", false);
            quiz.ChoiceButtons = ChoiceButtons(canvas);
            quiz.RequestHintButton = Ui.Button("RequestHintButton", canvas, "50/50");
            quiz.RequestHintButton.gameObject.AddComponent<Image>();
            quiz.RequestHintText = Ui.Text("RequestHintText", canvas, "Hint: watch a video");

            quiz.StartScreenGameObject = Ui.Object("StartScreen", canvas, false);
            // The start button sits inside StartScreen, so it is active only while that wrapper
            // is.
            quiz.StartButton = Ui.Button("StartButton", quiz.StartScreenGameObject.transform, "").Localized("Play");
            quiz.WaitingForAdGameObject = Ui.Object("WaitingForAd", canvas, false);
            Ui.Text("WaitingForAdText", quiz.WaitingForAdGameObject.transform, "...");
            quiz.BlackOverlayImage = Ui.Image("BlackOverlay", canvas, false);
            quiz.BlackOverlayImage.color = Color.black;
        }

        /// <summary>The four answer buttons of a quiz, each with its image.</summary>
        private static Button[] ChoiceButtons(Transform canvas)
        {
            // Index i maps to Choice(i+1): buttons[0] is Choice1 and buttons[3] is Choice4. The
            // whole array is returned for ChoiceButtons.
            var buttons = new Button[4];
            for (var i = 0; i < 4; i++)
            {
                buttons[i] = Ui.Button("Choice" + (i + 1), canvas, "");
                buttons[i].gameObject.AddComponent<Image>();
            }
            return buttons;
        }
    }
}
