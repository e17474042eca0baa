/*
 * Builds scene 2, the single-player quiz. SingleplayerGame creates each object the quiz manager
 * refers to and assigns it to the matching field on that manager. Flag builds the waving flag
 * object, whose switcher the manager receives. The start screen, game-over screen, waiting panel
 * and black overlay are created inactive, so Ui.Show prints none of them, nor their children,
 * until they are switched on.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>Scene 2: the single-player quiz.</summary>
        public static void SingleplayerGame()
        {
            var canvas = SceneBasics();
            // Parent null makes the manager a root object, outside the canvas.
            var quiz = Ui.Add<SingleplayerQuizGameManager>("SingleplayerQuizGameManager", null);

            var background = Ui.Add<SpriteRenderer>("Background", null);
            // The one SpriteRenderer goes into both background fields, so either field changes the
            // same object.
            quiz.BackgroundImage = background;
            quiz.BackgroundSpriteRenderer = background;
            quiz.FlagTextureSwitcher = Flag();

            quiz.ScoreText = Ui.Text("ScoreText", canvas);
            quiz.AvailableCoinsText = Ui.Text("AvailableCoinsText", canvas);
            quiz.TimeLeftText = Ui.Text("TimeLeftText", canvas);
            quiz.TimeLeftFillbar = Ui.Image("TimeLeftFillbar", canvas);
            // Created inactive with empty text, so the countdown prints nothing until it is
            // switched on.
            quiz.CountdownText = Ui.Text("CountdownText", canvas, "", false);
            quiz.ChoiceButtons = ChoiceButtons(canvas);
            quiz.RemoveWrongAnswersButton = Ui.Button("RemoveWrongAnswersButton", canvas, "50/50");
            // The Image sits beside the Button on the same object; Ui.Show checks for a Button
            // first, so this object still prints as a button line with its 50/50 label.
            quiz.RemoveWrongAnswersButton.gameObject.AddComponent<Image>();
            quiz.RemoveWrongAnswersText = Ui.Text("RemoveWrongAnswersText", canvas);

            quiz.StartScreenGameObject = Ui.Object("StartScreen", canvas, false);
            var start = quiz.StartScreenGameObject.transform;
            quiz.MyHighscoreText = Ui.Text("MyHighscoreText", start);
            quiz.WorldHighscoreText = Ui.Text("WorldHighscoreText", start);
            // The label text is empty; Localized puts the Localize component on the Label child
            // that Ui.Button creates, so the shown text is the translation of the Play term.
            quiz.StartButton = Ui.Button("StartButton", start, "").Localized("Play");
            Ui.Button("HomeButton", start, "Home").gameObject.AddComponent<HomeButton>();

            quiz.GameOverScreen = Ui.Object("GameOverScreen", canvas, false);
            var gameOver = quiz.GameOverScreen.transform;
            quiz.GameOverLogoGameObject = Ui.Image("GameOverLogo", gameOver).gameObject;
            quiz.NewHighscoreLogoGameObject = Ui.Image("NewHighscoreLogo", gameOver).gameObject;
            quiz.ResultText = Ui.Text("ResultText", gameOver);
            quiz.ExperienceGameObject = Ui.Object("Experience", gameOver, false);
            // XpBar and XpBarText hang under Experience, which starts inactive, so they stay
            // hidden even after the game-over screen is shown.
            quiz.XpBarImage = Ui.Image("XpBar", quiz.ExperienceGameObject.transform);
            quiz.XpBarText = Ui.Text("XpBarText", quiz.ExperienceGameObject.transform);
            quiz.ContinueButton = Ui.Button("ContinueButton", gameOver, "Continue");
            quiz.DoubleCoinButton = Ui.Button("DoubleCoinButton", gameOver, "Double coins");
            quiz.RestartButton = Ui.Button("RestartButton", gameOver, "Restart");
            quiz.QuitButton = Ui.Button("QuitButton", gameOver, "").Localized("Quit");

            quiz.WaitingForAdGameObject = Ui.Object("WaitingForAd", canvas, false);
            Ui.Text("WaitingForAdText", quiz.WaitingForAdGameObject.transform, "...");
            quiz.BlackOverlayImage = Ui.Image("BlackOverlay", canvas, false);
            quiz.BlackOverlayImage.color = Color.black;
        }

        /// <summary>The waving flag: its texture shows the flag of the question.</summary>
        private static FlagTextureSwitcher Flag()
        {
            var flag = Ui.Object("Flag", null);
            flag.AddComponent<MeshRenderer>();
            flag.AddComponent<UnluckAnimatedMesh>();
            var switcher = flag.AddComponent<FlagTextureSwitcher>();
            // The switcher gets one animation transform, which holds two frame children.
            var animation = Ui.Object("FlagAnimation", flag.transform).transform;
            Ui.Object("Frame1", animation);
            Ui.Object("Frame2", animation);
            switcher.FlagAnimationTransforms = new[] { animation };
            return switcher;
        }
    }
}
