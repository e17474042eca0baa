/*
 * Downloads country and item quiz data as JSON files for the saved language, writes them to
 * persistent storage, and records the target version as the external version. `UpdateQuizData`
 * clears two completion flags and starts both parts. Each part either counts as done at once when
 * `GameManager` reports good data, or runs a coroutine tied to this object's lifetime.
 * `FinishDownloadProcess` saves preferences and fires the updated event only once both flags are
 * set. A failed request kills both coroutines and fires the error event. Start keeps one instance
 * across scene loads, as the audio player does.
 */
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;

public class QuizdataDownloaderService : MonoBehaviour {

    public static QuizdataDownloaderService Instance;

    /// <summary>
    /// Both base URLs come from the same environment variable, with the same fallback when it is
    /// unset.
    /// </summary>
    private static readonly string ChampionsUrl = System.Environment.GetEnvironmentVariable("QUIZDATA_URL") ?? "http://www.quizdata.example/";
    private static readonly string ItemsUrl = System.Environment.GetEnvironmentVariable("QUIZDATA_URL") ?? "http://www.quizdata.example/";

    /// <summary>
    /// Set by each part on success or skip, and cleared by `UpdateQuizData` before a new run.
    /// </summary>
    private bool _itemdataUpdated;
    private bool _championdataUpdated;

    /// <summary>
    /// These handles are kept so `CancelDownload` can stop both downloads.
    /// </summary>
    private CoroutineHandle _itemUpdater;
    private CoroutineHandle _championUpdater;

    void Start() {
        if (Instance == null) {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else {
            Destroy(gameObject);
        }
    }

    public void UpdateQuizData() {
        _championdataUpdated = false;
        _itemdataUpdated = false;
        DownloadChampionData();
        DownloadItemData();
    }

    private void DownloadChampionData() {
        // When existing data is good, this part is marked done without downloading, which still
        // lets the other part complete the process.
        if (GameManager.RunningGoodCountryData) {
            _championdataUpdated = true;
            FinishDownloadProcess();
            return;
        }

        // `CancelWith` stops the coroutine if this object is destroyed mid-download.
        _championUpdater = Timing.RunCoroutine(StartChampionDataDownloader().CancelWith(this.gameObject));
    }

    private IEnumerator<float> StartChampionDataDownloader() {

        var path = Application.persistentDataPath + "/countrydata/";
        // The language is read when the coroutine starts. For example, "de_DE" gives
        // countrydata_de_DE.json, used both as the URL suffix and as the local file name.
        var selectedLanguage = PlayerPrefsManager.GetString(PlayerPrefsManager.PlayerPrefsKey.Language);

        WWW championsRequest = new WWW(ChampionsUrl + "countrydata_" + selectedLanguage + ".json");
        yield return Timing.WaitUntilDone(championsRequest);

        // A null error means success. The directory is created if missing, and the body is written
        // over any earlier file.
        if (championsRequest.error == null) {
            var responseChampionJson = championsRequest.text;
            System.IO.Directory.CreateDirectory(path);
            System.IO.File.WriteAllText(path + "countrydata_" + selectedLanguage + ".json", responseChampionJson);
            // Copying the target version into the external version marks the stored file as
            // current.
            var targetVersion = PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.TargetCountryVersion);
            PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.ExternalCountryVersion, targetVersion);
            _championdataUpdated = true;
            FinishDownloadProcess();
        }
        else {
            // A failure in either part stops both parts, including one still downloading.
            CancelDownload();
        }
    }

    private void DownloadItemData() {
        if (GameManager.RunningGoodItemData) {
            _itemdataUpdated = true;
            FinishDownloadProcess();
            return;
        }

        _itemUpdater = Timing.RunCoroutine(StartItemDataDownloader().CancelWith(this.gameObject));
    }

    private IEnumerator<float> StartItemDataDownloader() {

        var path = Application.persistentDataPath + "/itemdata/";
        var selectedLanguage = PlayerPrefsManager.GetString(PlayerPrefsManager.PlayerPrefsKey.Language);

        WWW itemsRequest = new WWW(ItemsUrl + "itemdata_" + selectedLanguage + ".json");
        yield return Timing.WaitUntilDone(itemsRequest);

        if (itemsRequest.error == null) {
            var responseItemJson = itemsRequest.text;
            System.IO.Directory.CreateDirectory(path);
            System.IO.File.WriteAllText(path + "itemdata_" + selectedLanguage + ".json", responseItemJson);
            var targetVersion = PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.TargetItemsVersion);
            PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.ExternalItemsVersion, targetVersion);
            _itemdataUpdated = true;
            FinishDownloadProcess();
        }
        else {
            CancelDownload();
        }
    }

    /// <summary>
    /// Called by each part on success or when it is skipped; only the second one to finish saves
    /// preferences and fires the updated event.
    /// </summary>
    private void FinishDownloadProcess() {

        // Example: if country data finishes first, the item flag is still false, so this returns.
        // When item data finishes, both flags are true and the process completes.
        if (!_championdataUpdated || !_itemdataUpdated) {
            return;
        }

        // Flushes the version values written above to disk before listeners are told.
        PlayerPrefs.Save();

        CustomEventDelegator.Instance.FireUpdatedQuizData();
    }

    public void CancelDownload() {
        Timing.KillCoroutines(_itemUpdater);
        Timing.KillCoroutines(_championUpdater);
        CustomEventDelegator.Instance.FireErrorUpdatingQuizData();
    }

}
