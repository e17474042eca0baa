/*
 * Keeps one instance across scene loads and holds most shared state in static fields. Awake loads
 * and validates the saved game state, reads the low-bandwidth and GDPR settings, and subscribes to
 * the login event so the world highscore is refreshed on login. Question data is loaded lazily for
 * the language stored in player prefs. The CountryContainer getter and GetQuizRound reload it
 * after a language change, and GetQuizRound serves rounds from a queue topped up to three. Coins
 * live only in player prefs and are saved on each change.
 */
using System.Collections.Generic;
using GameSparks.Api.Requests;
using UnityEngine;
using Random = System.Random;

/// <summary>
/// Persistent singleton holding the loaded quiz data, the saved game state, the coins and the flags
/// that the scenes share.
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// RefillPreparedQuizRounds casts Next(4) to this enum, so the values 0 to 3 map to these four
    /// members; a fifth member would never be chosen unless that 4 changes.
    /// </summary>
    public enum QuestionType
    {
        CountryFlag,
        HistoricFlag,
        ProvincialFlag,
        MilitaryFlag
    }

    public enum CurrentLocation
    {
        MainMenu,
        SinglePlayerGame,
        MultiplayerMainMenu,
        MultiplayerOverview,
        OptionsMenu,
        BlockedButton
    }

    /// <summary>
    /// Prepared rounds are kept ready so a new question needs no work while the player waits.
    /// </summary>
    private const int PreparedQuizRounds = 3;

    public static GameManager Instance;

    public static CurrentLocation CurrentGameLocation;
    public static GameState CurrentGameState;
    public static Random RandomGenerator = new Random();

    public static ItemContainer ItemContainer;
    public static bool RunningGoodCountryData;
    public static bool RunningGoodItemData;
    public static int RunningCountryDataVersion;
    public static int RunningItemDataVersion;

    public static int RoundsWithoutAd;
    public static bool FirstGameSoundPlayed;
    public static bool LowBandwidthMode;

    public static bool CorrectBuildVersion;
    public static bool DataReadyForMultiplayer;
    public static bool MultiplayerModeBooted;

    public static List<string> ImagesToDownload = new List<string>();
    public static Dictionary<string, Texture2D> ExternalAssets = new Dictionary<string, Texture2D>();

    public static ChallengeObject CurrentGamesparksChallenge;
    public static MultiplayerMatch CurrentMultiplayerMatch;

    public static int WorldHighscore;
    public static bool WorldHighscoreLoaded;

    public static bool PlayerIsChild;
    public static bool GamesparksConsentGranted;
    public static bool GamesparksConsentUnanswered;
    public static bool FirebaseConsentUnanswered;

    /// <summary>
    /// Experience needed for each rank, ranks 0 to 27.
    /// </summary>
    public int[] ExperienceNeededForUnlocks =
    {
        0, 100, 150, 200, 250, 300, 350, 400, 450, 500, 550, 600, 650, 700,
        750, 800, 850, 900, 950, 1000, 1100, 1200, 1300, 1400, 1500, 1600, 1700, 1800
    };

    /// <summary>
    /// Cleared whenever the question data is reloaded, so no round built from the previous
    /// language's data is served.
    /// </summary>
    private static readonly Queue<QuizRound> PreparedRounds = new Queue<QuizRound>();
    private static string _loadedLanguage;
    private static CountryContainer _countryContainer;

    /// <summary>
    /// The country data of the selected language, loaded on first use and again after the player
    /// picks another language.
    /// </summary>
    public static CountryContainer CountryContainer
    {
        get
        {
            // Reading this property can reload all question data and drop the prepared rounds when
            // the stored language has changed.
            LoadQuestionDataOfSelectedLanguage();
            return _countryContainer;
        }
    }

    public static int AvailableCoins
    {
        get { return PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.Coins); }
        set
        {
            PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.Coins, value);
            // Each change is written out at once. AddCoins and SpendCoins read and then write this
            // value with no bounds check, so spending 50 with 30 coins stores -20.
            ZPlayerPrefs.Save();
        }
    }

    private void Awake()
    {
        // A second instance destroys itself before touching any state, so the loaded state and the
        // login subscription come from the first instance only.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        CurrentGameState = SaveLoadManager.LoadGameState();
        // The state is validated right after loading, before any other code here reads it.
        CurrentGameState.ValidateScoreIntegrity();
        // Only a stored 1 turns the mode on; any other stored value leaves it off.
        LowBandwidthMode = PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.LowBandwidth) == 1;
        RefreshSavedGdprData();
        CustomEventDelegator.userHasLoggedIn += RefreshWorldHighscore;
    }

    private void OnDestroy()
    {
        // A destroyed duplicate also runs this, but its delegate targets itself, so removing it
        // leaves the first instance's subscription in place.
        CustomEventDelegator.userHasLoggedIn -= RefreshWorldHighscore;
    }

    private void RefreshWorldHighscore()
    {
        GetWorldHighscore(true);
    }

    /// <summary>
    /// Shows the stored world highscore at once and asks the backend for the current one when forced
    /// or when none is stored yet.
    /// </summary>
    public void GetWorldHighscore(bool forceReload)
    {
        // With a stored value the highscore is usable at once, and only a forced reload goes on to
        // the request. Without a stored value, the request is sent.
        if (PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.WorldHighscore))
        {
            WorldHighscore = PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.WorldHighscore);
            WorldHighscoreLoaded = true;
            if (!forceReload)
            {
                return;
            }
        }

        // The leaderboard is asked for one entry, and the callback runs later, after this method
        // has returned.
        new LeaderboardDataRequest()
            .SetLeaderboardShortCode("sphighscore")
            .SetEntryCount(1)
            .Send(response =>
            {
                // On error nothing changes, so any stored highscore stays in use.
                if (response.HasErrors)
                {
                    return;
                }

                foreach (var entry in response.Data)
                {
                    // Each entry overwrites the highscore and is saved, so if there are several
                    // entries the last one processed wins.
                    WorldHighscore = System.Convert.ToInt32(entry.JSONData["highscore"]);
                    WorldHighscoreLoaded = true;
                    PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.WorldHighscore, WorldHighscore);
                    ZPlayerPrefs.Save();
                }
            });
    }

    public static void AddCoins(int amount)
    {
        AvailableCoins += amount;
    }

    public static void SpendCoins(int amount)
    {
        AvailableCoins -= amount;
    }

    public void RefreshSavedGdprData()
    {
        PlayerIsChild = GdprPrefsManager.IsPlayerChild();
        GamesparksConsentGranted = GdprPrefsManager.IsConsentGranted(GdprPrefsManager.GdprPrefsKey.GamesparksConsentGranted);
        GamesparksConsentUnanswered = GdprPrefsManager.IsConsentUnanswered(GdprPrefsManager.GdprPrefsKey.GamesparksConsentGranted);
        FirebaseConsentUnanswered = GdprPrefsManager.IsConsentUnanswered(GdprPrefsManager.GdprPrefsKey.FirebaseConsentGranted);
    }

    /// <summary>
    /// Registers for push notifications once the player, not a child, has granted the consent.
    /// </summary>
    public void CheckForFirebase()
    {
        // Nothing is registered for a child or without granted Firebase consent; otherwise this
        // code only stores the RegisteredForPush flag as 1.
        if (PlayerIsChild || !GdprPrefsManager.IsConsentGranted(GdprPrefsManager.GdprPrefsKey.FirebaseConsentGranted))
        {
            return;
        }

        PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.RegisteredForPush, 1);
        ZPlayerPrefs.Save();
    }

    /// <summary>
    /// Loads the country and item data of the selected language; rounds are prepared from it as
    /// they are asked for.
    /// </summary>
    public static void ReInitializeQuestionData()
    {
        // The language is recorded first, so the next check in LoadQuestionDataOfSelectedLanguage
        // finds the data matching.
        _loadedLanguage = PlayerPrefsManager.GetString(PlayerPrefsManager.PlayerPrefsKey.Language);
        _countryContainer = new CountryContainer();
        _countryContainer.Load();
        ItemContainer = new ItemContainer();
        ItemContainer.Load();

        PreparedRounds.Clear();
    }

    private static void LoadQuestionDataOfSelectedLanguage()
    {
        // The null check covers first use and the language comparison covers a later switch;
        // either one reloads everything.
        if (_countryContainer == null || _loadedLanguage != PlayerPrefsManager.GetString(PlayerPrefsManager.PlayerPrefsKey.Language))
        {
            ReInitializeQuestionData();
        }
    }

    public static void RefillPreparedQuizRounds()
    {
        // Tops the queue up to PreparedQuizRounds: with one round left, two are added, and after a
        // reload clears it, three are added.
        while (PreparedRounds.Count < PreparedQuizRounds)
        {
            PreparedRounds.Enqueue(new QuizRound((QuestionType) RandomGenerator.Next(4)));
        }
    }

    public static QuizRound GetQuizRound()
    {
        // Loading comes before refilling so that new rounds use the current language's data. After
        // the refill three rounds are queued and one is returned, leaving two for the next call to
        // top up.
        LoadQuestionDataOfSelectedLanguage();
        RefillPreparedQuizRounds();
        return PreparedRounds.Dequeue();
    }
}
