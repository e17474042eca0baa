using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

/// <summary>
/// Shows one challenge as a row with the opponent's name, the round number and a button that reads
/// Play or Waiting depending on whose turn it is.
/// </summary>
public class MultiplayerOverviewObject : MonoBehaviour
{

    private ChallengeObject _attachedChallenge;
    private MultiplayerMatch _matchData;

    public Text OpponentNameText;
    public Text CurrentRoundText;
    public Button DoActionButton;

    /// <summary>
    /// Only the ISSUED and RUNNING states set the texts; any other state leaves them as they were,
    /// but the button is still set up.
    /// </summary>
    public void SetUpMatchObject(ChallengeObject challenge)
    {
        _attachedChallenge = challenge;

        if (_attachedChallenge.GetState().Equals("ISSUED"))
        {
            OpponentNameText.text = ScriptLocalization.Matching;
            CurrentRoundText.text = "1";
        }

        if (_attachedChallenge.GetState().Equals("RUNNING"))
        {
            // The opponent is whichever side is not the signed-in account: if this account issued
            // the challenge, the challenged player's name is shown.
            if (_attachedChallenge.GetChallengerId().Equals(GSAuthentication.AccountId))
            {
                OpponentNameText.text = _attachedChallenge.GetChallengedName();
            }
            else
            {
                OpponentNameText.text = _attachedChallenge.GetChallengerName();
            }

            var gameData = _attachedChallenge.GetGameData();
            if (gameData != null)
            {
                _matchData = MultiplayerQuizSerializer.JsonToMultiplayerMatch(gameData);
                CurrentRoundText.text = _matchData.CurrentRound.ToString();
            }
            else
            {
                // Clearing the field stops match data from an earlier call being handed on by
                // PlayGame when this challenge has no game data yet.
                _matchData = null;
                CurrentRoundText.text = "1";
            }
        }

        SetupActionButton();
    }

    private void SetupActionButton()
    {
        // The button only becomes playable when the challenge names this account as the next
        // player.
        if (GSAuthentication.AccountId.Equals(_attachedChallenge.GetNextPlayer()))
        {
            DoActionButton.onClick.AddListener(PlayGame);
            DoActionButton.GetComponentInChildren<Text>().text = ScriptLocalization.Play;
        }
        else
        {
            DoActionButton.interactable = false;
            DoActionButton.GetComponentInChildren<Text>().text = ScriptLocalization.Waiting;
        }
    }

    private void PlayGame()
    {
        // Without an authenticated session, a modal shows the connection error, and closing it
        // returns to the main menu instead of starting the match.
        if (!GameSparks.Core.GS.Authenticated)
        {
            var errorModal = Instantiate(Resources.Load("Prefabs/ModalPrefab", typeof(GameObject)), GameObject.FindGameObjectWithTag("UIContainer").transform) as GameObject;

            errorModal.GetComponent<ModalScreenHandler>().SetUpModal(ScriptLocalization.Connection_error_title, ScriptLocalization.Connection_error_text, null, null, true, () =>
            {
                errorModal.GetComponent<ModalScreenHandler>().RemoveListeners();
                Destroy(errorModal);
                SceneManagement.LoadMainMenu();

            }, string.Empty, string.Empty);

            return;
        }

        // Both values are stored on GameManager before the scene load, so they are already set
        // when the match overview scene opens; _matchData may be null.
        GameManager.CurrentGamesparksChallenge = _attachedChallenge;
        GameManager.CurrentMultiplayerMatch = _matchData;

        SceneManagement.LoadMultiplayerMatchOverview();
    }
}
