/*
 * Builds the country and flag list from a per-language JSON document, taken from bundled Resources
 * or a downloaded file, by the same version rules ChampionContainer uses. Load picks the source,
 * LoadCountryDataFromJsonNode turns each country entry into a Country with four flag lists, and
 * GetRandomCountry then draws a country usable for a given question type. Loading overwrites the
 * shared GameManager.RunningGoodCountryData and RunningCountryDataVersion statics. Countries is
 * null until Load runs.
 */
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using System.IO;
using DG.Tweening;

public class CountryContainer
{
    /// <summary>
    /// Compared against the same TargetCountryVersion key that ChampionContainer checks against its
    /// own constant. Example: a stored target of 7211 exceeds 1, so only an external file versioned
    /// 7211 or more is loaded; otherwise bundled data is used and flagged as not good.
    /// </summary>
    private const int LocalCountryVersion = 1;

    public List<Country> Countries;

    public CountryContainer()
    {

    }

    public void Load()
    {
        // Replaced on every call, so reloading never duplicates entries. A missing asset or file
        // leaves the list empty while the flag is still set.
        Countries = new List<Country>();

        string selectedLanguage = PlayerPrefsManager.GetString(PlayerPrefsManager.PlayerPrefsKey.Language);

        int localCountryDataTargetCountryVersion = LocalCountryVersion;
        if (PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.TargetCountryVersion))
        {
            localCountryDataTargetCountryVersion = PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.TargetCountryVersion);
        }

        if (LocalCountryVersion >= localCountryDataTargetCountryVersion)
        {
            LoadLocalAssets(selectedLanguage);
            GameManager.RunningGoodCountryData = true;
        }
        else
        {
            if (PlayerPrefsManager.HasKey(PlayerPrefsManager.PlayerPrefsKey.ExternalCountryVersion))
            {
                var externalCountryVersion = PlayerPrefsManager.GetInt(PlayerPrefsManager.PlayerPrefsKey.ExternalCountryVersion);
                if (externalCountryVersion >= localCountryDataTargetCountryVersion)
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
        var textAsset = Resources.Load("countrydata_" + selectedLanguage) as TextAsset;
        if (textAsset != null)
        {
            JSONNode parentNode = JSON.Parse(textAsset.text);
            LoadCountryDataFromJsonNode(parentNode);
        }
    }

    private void LoadExternalAssets(string selectedLanguage)
    {
        // The file path mirrors the resource name, under a countrydata folder with a .json
        // extension.
        string filePath = Application.persistentDataPath + "/countrydata/countrydata_" + selectedLanguage + ".json";

        if (File.Exists(filePath))
        {
			// Read the json from the file into a string
			string dataAsJson = File.ReadAllText(filePath);
			// Pass the json to JsonNode
			JSONNode parentNode = JSON.Parse(dataAsJson);
            LoadCountryDataFromJsonNode(parentNode);
        }
    }

    private void LoadCountryDataFromJsonNode(JSONNode JsonNode)
    {
        JSONNode version = JsonNode["version"];

        // Overwrites the version any earlier load stored, including one written by
        // ChampionContainer.
        GameManager.RunningCountryDataVersion = (int) version;


        //Fetch Countries
        for (int z = 0; z < JsonNode["countries"].Count; z++)
        {
            string countryName = JsonNode["countries"][z]["name"];
            List<Flag> countryFlags = new List<Flag>();

            //Fetch Country Flags
            JSONNode flags = JsonNode["countries"][z]["countryFlags"];
            for (int f = 0; f < flags.Count; f++)
            {
                // Flag ids restart at 0 for every list, so an id is unique only within one list of
                // one country.
                countryFlags.Add(new Flag(f, flags[f]["name"], flags[f]["image"]));
            }
            
            //Fetch Historic Flags
            List<Flag> historicFlags = new List<Flag>();

            JSONNode historicFlagsNode = JsonNode["countries"][z]["historicFlags"];
            for (int f = 0; f < historicFlagsNode.Count; f++)
            {
                historicFlags.Add(new Flag(f, historicFlagsNode[f]["name"], historicFlagsNode[f]["image"]));
            }

            //Fetch provincial Flags
            List<Flag> provincialFlags = new List<Flag>();

            JSONNode provincialFlagsNode = JsonNode["countries"][z]["provincialFlags"];
            for (int f = 0; f < provincialFlagsNode.Count; f++)
            {
                provincialFlags.Add(new Flag(f, provincialFlagsNode[f]["name"], provincialFlagsNode[f]["image"]));
            }

            //Fetch military Flags
            List<Flag> militaryFlags = new List<Flag>();

            JSONNode militaryFlagsNode = JsonNode["countries"][z]["militaryFlags"];
            for (int f = 0; f < militaryFlagsNode.Count; f++)
            {
                militaryFlags.Add(new Flag(f, militaryFlagsNode[f]["name"], militaryFlagsNode[f]["image"]));
            }


            // The country Id is its index in the JSON countries array.
            Countries.Add(new Country(z, countryName, countryFlags, historicFlags, provincialFlags, militaryFlags));
        }
    }


    #region Provision Functions

    public Country GetRandomCountry(GameManager.QuestionType type)
    {
        // Next(Count) needs Countries to hold at least one entry for any index to be valid.
        int rand = GameManager.RandomGenerator.Next(Countries.Count);
        Country selectedCountry = this.Countries[rand];

        switch (type)
        {
            case GameManager.QuestionType.CountryFlag:
                // Redraws until the country has at least one flag of this kind; if no country has
                // any, the loop never ends.
                while (selectedCountry.CountryFlags.Count < 1)
                {
                    selectedCountry = this.Countries[GameManager.RandomGenerator.Next(this.Countries.Count)];
                }
                break;
            case GameManager.QuestionType.HistoricFlag:
                while (selectedCountry.HistoricFlags.Count < 1)
                {
                    selectedCountry = this.Countries[GameManager.RandomGenerator.Next(this.Countries.Count)];
                }
                break;
            case GameManager.QuestionType.ProvincialFlag:
                while (selectedCountry.ProvincialFlags.Count < 1)
                {
                    selectedCountry = this.Countries[GameManager.RandomGenerator.Next(this.Countries.Count)];
                }
                break;
            case GameManager.QuestionType.MilitaryFlag:
                while (selectedCountry.MilitaryFlags.Count < 1)
                {
                    selectedCountry = this.Countries[GameManager.RandomGenerator.Next(this.Countries.Count)];
                }
                break;
        }

        // Any other question type returns the first draw without checking its flag lists.
        return selectedCountry;
    }
    #endregion
}
