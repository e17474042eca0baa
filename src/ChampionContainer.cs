/*
 * Builds the in-memory champion list from a per-language JSON document, taken either from bundled
 * Resources or from a downloaded file under persistentDataPath. Load compares version numbers held
 * in PlayerPrefs to pick the source, then hands the parsed root to LoadChampionDataFromJsonNode,
 * which turns each entry into a Champion with a localized release month. Loading also writes
 * GameManager.RunningGoodCountryData and RunningCountryDataVersion, the same statics
 * CountryContainer writes, so whichever container loads last leaves its values there. Champions is
 * null until Load runs.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using System.IO;
using I2.Loc;
using System;
using UnityEngine.UI;

public class ChampionContainer
{
    /// <summary>
    /// Version of the bundled champion data, compared against the stored target and external
    /// versions to decide which source is new enough.
    /// </summary>
    private const int LocalChampVersion = 7211;

    public List<Champion> Champions;

    public ChampionContainer()
    {

    }

    public void Load()
    {
        // A fresh list is made on every call, so calling Load again replaces entries rather than
        // appending them; if no source is found the list stays empty.
        Champions = new List<Champion>();

        string selectedLanguage = PlayerPrefsManager.GetString(PlayerPrefsManager.PlayerPrefsKey.Language);

        // Without a stored target, the target equals the bundled version, so the first branch
        // below always takes the bundled data.
        int localChampionsDataTargetCountryVersion = LocalChampVersion;
        if (PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.TargetCountryVersion))
        {
            localChampionsDataTargetCountryVersion = PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.TargetCountryVersion);
        }

        // Example: a stored target of 7300 exceeds 7211, so the else branch runs. An external
        // version of 7300 or more loads the downloaded file; anything lower falls back to bundled
        // data and marks it as not good.
        if (LocalChampVersion >= localChampionsDataTargetCountryVersion)
        {
            LoadLocalAssets(selectedLanguage);
            GameManager.RunningGoodCountryData = true;
        }
        else
        {
            if (PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.ExternalCountryVersion))
            {
                var externalCountryVersion = PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.ExternalCountryVersion);
                if (externalCountryVersion >= localChampionsDataTargetCountryVersion)
                {
                    LoadExternalAssets(selectedLanguage);
                    GameManager.RunningGoodCountryData = true;
                }
                else
                {
                    LoadLocalAssets(selectedLanguage);
                    GameManager.RunningGoodCountryData = false;
                }
            }
            else
            {
                LoadLocalAssets(selectedLanguage);
                GameManager.RunningGoodCountryData = false;
            }
        }
    }

    private void LoadLocalAssets(string selectedLanguage)
    {
        // The resource name is championdata_ plus the language string. A missing asset leaves
        // Champions empty, yet Load still sets the flag as if loading succeeded.
        var textAsset = Resources.Load("championdata_" + selectedLanguage) as TextAsset;
        if (textAsset != null)
        {
            JSONNode parentNode = JSON.Parse(textAsset.text);
            LoadChampionDataFromJsonNode(parentNode);
        }
    }

    private void LoadExternalAssets(string selectedLanguage)
    {
        // Uses the same naming as the bundled asset, but under a championdata folder with a .json
        // extension; if the file is absent nothing is loaded.
        string filePath = Application.persistentDataPath + "/championdata/championdata_" + selectedLanguage + ".json";
        
        if (File.Exists(filePath))
        {
			// Read the json from the file into a string
			string dataAsJson = File.ReadAllText(filePath);
			// Pass the json to JsonNode
			JSONNode parentNode = JSON.Parse(dataAsJson);
            LoadChampionDataFromJsonNode(parentNode);
        }
    }

    private void LoadChampionDataFromJsonNode(JSONNode JsonNode)
    {
        JSONNode version = JsonNode["version"];

        // Stores the document's version number globally, overwriting whatever an earlier load set.
        GameManager.RunningCountryDataVersion = (int) version;


        //Fetch Champions
        for (int c = 0; c < JsonNode["champions"].Count; c++)
        {
            string championName = JsonNode["champions"][c]["name"];
            string championTitle = JsonNode["champions"][c]["title"];

            List<string> tipps = new List<string>();

            JSONNode championTippsNode = JsonNode["champions"][c]["tips"];
            for (int t = 0; t < championTippsNode.Count; t++)
            {
                tipps.Add((string)championTippsNode[t]);
            }

            string championImage = JsonNode["champions"][c]["image"];

            //Fetch Passive Spell
            Spell passiveSpell = new Spell(JsonNode["champions"][c]["passive"]["image"], JsonNode["champions"][c]["passive"]["description"], JsonNode["champions"][c]["passive"]["name"]);

            //Fetch Spells
            List<Spell> spells = new List<Spell>();

            JSONNode championSpells = JsonNode["champions"][c]["spells"];
            for (int s = 0; s < championSpells.Count; s++)
            {
                // Each spell is built from image, description and name, the same argument order
                // used for the passive above.
                spells.Add(new Spell(championSpells[s]["image"], championSpells[s]["description"], (string)championSpells[s]["name"]));
            }

            //Fetch Tags
            List<string> tags = new List<string>();

            JSONNode championTags = JsonNode["champions"][c]["tags"];
            for (int t = 0; t < championTags.Count; t++)
            {
                tags.Add((string)championTags[t]);
            }

            //Fetch Friends
            List<string> friends = new List<string>();

            JSONNode championFriends = JsonNode["champions"][c]["friends"];
            for (int f = 0; f < championFriends.Count; f++)
            {
                friends.Add((string)championFriends[f]);
            }

            //Fetch Rivals
            List<string> rivals = new List<string>();

            JSONNode championRivals = JsonNode["champions"][c]["rivals"];
            for (int r = 0; r < championRivals.Count; r++)
            {
                rivals.Add((string)championRivals[r]);
            }


            //Fetch Release Date
            string dateString = JsonNode["champions"][c]["release"];
            // The release string must hold a month code, a comma and a second part; with no comma,
            // dateParts[1] throws IndexOutOfRangeException.
            var dateParts = dateString.Split(',');
            string month;
            switch (dateParts[0])
            {
                case "01":
                    month = ScriptLocalization.Month_january;
                    break;
                case "02":
                    month = ScriptLocalization.Month_february;
                    break;
                case "03":
                    month = ScriptLocalization.Month_march;
                    break;
                case "04":
                    month = ScriptLocalization.Month_april;
                    break;
                case "05":
                    month = ScriptLocalization.Month_may;
                    break;
                case "06":
                    month = ScriptLocalization.Month_june;
                    break;
                case "07":
                    month = ScriptLocalization.Month_july;
                    break;
                case "08":
                    month = ScriptLocalization.Month_august;
                    break;
                case "09":
                    month = ScriptLocalization.Month_september;
                    break;
                case "10":
                    month = ScriptLocalization.Month_october;
                    break;
                case "11":
                    month = ScriptLocalization.Month_november;
                    break;
                case "12":
                    month = ScriptLocalization.Month_december;
                    break;
                // A month code outside 01 to 12 gives an empty month, so the result starts with a
                // space.
                default:
                    month = string.Empty;
                    break;
            }
            // Example: "03,x" splits into "03" and "x", giving the localized March name, a space,
            // then x.
            var releaseDate = month + " " + dateParts[1];


            // The champion's Id is its position in the JSON array, which matches its index in
            // Champions because Load always builds the list fresh.
            Champions.Add(new Champion(c, releaseDate, rivals, friends, tags, spells, passiveSpell, championImage, tipps, championTitle, championName));
        }
    }

    #region Provision Functions

    public Champion GetRandomChampion()
    {
        // Picks an index with Next(Count), so it relies on Champions holding at least one entry.
        return this.Champions[GameManager.RandomGenerator.Next(this.Champions.Count)];
    }
    #endregion
}
