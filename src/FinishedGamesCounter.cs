/*
 * Shows the number of newly finished multiplayer games as a "+N" badge on this object's
 * TextMeshPro text, both at start and whenever NewMultiplayerGamesPending is raised.
 */
using DG.Tweening;
using UnityEngine;

public class FinishedGamesCounter : MonoBehaviour {

    private TMPro.TextMeshProUGUI _counter;

	// Use this for initialization
	void Start () {

        _counter = GetComponent<TMPro.TextMeshProUGUI>();
	    int newFinishedGames = GameManager.CurrentGameState.NewFinishedMultiplayerGames;

        if (newFinishedGames == 0)
            return;

        SetCounter(newFinishedGames);
    }
	
	// Update is called once per frame
	void Update ()
	{
	    if (!GameManager.CurrentGameState.NewMultiplayerGamesPending)
            return;

        // The flag is cleared and saved before the refresh, so each raise triggers a single
        // update.
        GameManager.CurrentGameState.NewMultiplayerGamesPending = false;
        GameManager.CurrentGameState.Save();

        SetCounter(GameManager.CurrentGameState.NewFinishedMultiplayerGames);
	}

    /// <summary>
    /// Zero clears the text. Otherwise the badge scales up to 1.35 over 0.25 s, writes "+N" as that
    /// tween starts, then scales back to 1 over another 0.25 s.
    /// </summary>
    private void SetCounter(int newGames)
    {
        if (newGames == 0)
        {
            _counter.text = string.Empty;
            return;
        }

        _counter.transform.DOScale(1.35f, 0.25f).SetEase(Ease.OutQuad).OnStart(() =>
        {
            _counter.text = "+" + newGames;
        }).onComplete = () =>
        {
            _counter.transform.DOScale(1f, 0.25f).SetEase(Ease.InQuad);
        };
    }
}
