/*
 * Polls each frame for pending multiplayer experience, turns the stored pending wins into XP,
 * saves the game state and shows an experience screen with before and after values.
 */
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;

public class ExperienceWatcher : MonoBehaviour {

    private bool _showingExperience;

    private const int XpPerMatch = 8;

    void Update () {
	    // _showingExperience blocks a second screen while one is up; it is cleared six seconds
	    // later, or when this component is disabled.
	    if (MultiplayerGameManager.ExperiencePending && !_showingExperience)
	    {
	        GameObject expScreen = Instantiate(Resources.Load("Prefabs/ExperiencePrefab", typeof(GameObject)) as GameObject,
	            GameObject.FindGameObjectWithTag("UIContainer").transform);

	        if (expScreen != null)
	        {
	            _showingExperience = true;

	            int matchesWon = GameManager.CurrentGameState.PendingMultiplayerWins;
	            // Each pending win is worth XpPerMatch, so 3 wins give 24 XP.
	            int experienceGain = matchesWon*XpPerMatch;

	            // Rank and XP are read before and after the increase so the screen can show the
	            // change.
	            int previousRankLevel = GameManager.CurrentGameState.GetRankingLevel();
	            int previousXp = GameManager.CurrentGameState.GetCurrentXp();

	            bool didLevelUp = GameManager.CurrentGameState.IncreaseXpAndCheckLevelup(experienceGain);

	            int newRankingLevel = GameManager.CurrentGameState.GetRankingLevel();
	            int newXp = GameManager.CurrentGameState.GetCurrentXp();

	            // Pending wins are zeroed and saved before the flag is cleared, so those wins are
	            // not counted again.
	            GameManager.CurrentGameState.PendingMultiplayerWins = 0;
	            GameManager.CurrentGameState.Save();

	            MultiplayerGameManager.ExperiencePending = false;

	            expScreen.GetComponent<ExperienceScreenHandler>()
	                .SetupExperienceWindow(previousRankLevel, newRankingLevel, previousXp, newXp, experienceGain, matchesWon);

	            // CancelWith ties the coroutine to this object, so it stops if the object is
	            // destroyed.
	            Timing.RunCoroutine(ResetTimer().CancelWith(gameObject));
	        }
	    }
	}

    private IEnumerator<float> ResetTimer()
    {
        yield return Timing.WaitForSeconds(6f);

        _showingExperience = false;
    }

    private void OnDisable()
    {
        _showingExperience = false;
    }
}
