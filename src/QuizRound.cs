/*
 * Builds one flag quiz round, made of a correct country, one of its flags of the round's type and
 * three different wrong countries, and keeps RoundJson, a compact JSON record of those choices.
 * The question-type constructor picks at random through GameManager.CountryContainer and appends
 * the keys t, m, f and w to RoundJson as it goes. The JSONNode constructor reads the same keys
 * back and resolves them by index. The builder writes Country.Id and Flag.Id, but the reader uses
 * them as list indexes, so a round rebuilds to the same picks only while each Id equals its list
 * position.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class QuizRound
{
    /// <summary>
    /// Set once by either constructor; it selects which of ActiveCountry's flag lists the round
    /// uses.
    /// </summary>
    public readonly GameManager.QuestionType QuestionType;
    public Country ActiveCountry;
    public Flag ActiveFlag;

    /// <summary>
    /// A built round always has three entries; a rebuilt round has one entry for each id in w.
    /// </summary>
    public List<Country> WrongCountries;
    /// <summary>
    /// Example: country 12, flag 1 and wrong countries 4, 7 and 30 give
    /// {"t":T,"m":12,"f":1,"w":"4&amp;7&amp;30"}, where T is the integer value of QuestionType.
    /// </summary>
    public string RoundJson;
    
    /// <summary>
    /// Starts RoundJson with the type and a trailing comma, and PrepareAssets must append the rest.
    /// If PrepareAssets meets a type it doesn't handle, it throws, so no round is created.
    /// </summary>
    public QuizRound(GameManager.QuestionType questionType)
    {
        QuestionType = questionType;
        RoundJson = "{\"t\":" + (int) QuestionType + ",";

        PrepareAssets();
    }

    /// <summary>
    /// Keeps the incoming JSON text as RoundJson. A type outside the four cases leaves
    /// ActiveCountry, ActiveFlag and WrongCountries null.
    /// </summary>
    public QuizRound(SimpleJSON.JSONNode jsonData)
    {
        RoundJson = jsonData.ToString();
        var t = (int) jsonData["t"];
        QuestionType = (GameManager.QuestionType) t;
        switch (QuestionType)
        {
            case GameManager.QuestionType.CountryFlag:
                // m indexes the country list and f indexes that country's CountryFlags; an index
                // out of range throws.
                ActiveCountry = GameManager.CountryContainer.Countries[(int) jsonData["m"]];
                ActiveFlag = ActiveCountry.CountryFlags[(int)jsonData["f"]];
                // w holds country ids joined by '&', so "4&7&30" becomes three countries. An empty
                // w splits into one empty piece, and int.Parse rejects it with a FormatException.
                var wrongCountryFlagIds = (string) jsonData["w"];
                var wrongCountryFlagIdsSplit = wrongCountryFlagIds.Split('&');
                WrongCountries = new List<Country>();
                foreach (var stringId in wrongCountryFlagIdsSplit)
                {
                    WrongCountries.Add(GameManager.CountryContainer.Countries[int.Parse(stringId)]);
                }
                break;
            // Same decoding as the country-flag case, but f indexes HistoricFlags.
            case GameManager.QuestionType.HistoricFlag:
                ActiveCountry = GameManager.CountryContainer.Countries[(int) jsonData["m"]];
                ActiveFlag = ActiveCountry.HistoricFlags[(int)jsonData["f"]];
                var wrongHistoricFlagIds = (string) jsonData["w"];
                var wrongHistoricFlagIdsSplit = wrongHistoricFlagIds.Split('&');
                WrongCountries = new List<Country>();
                foreach (var stringId in wrongHistoricFlagIdsSplit)
                {
                    WrongCountries.Add(GameManager.CountryContainer.Countries[int.Parse(stringId)]);
                }
                break;
            // Same decoding, with f indexing ProvincialFlags.
            case GameManager.QuestionType.ProvincialFlag:
                ActiveCountry = GameManager.CountryContainer.Countries[(int) jsonData["m"]];
                ActiveFlag = ActiveCountry.ProvincialFlags[(int)jsonData["f"]];
                var wrongProvincialFlagIds = (string) jsonData["w"];
                var wrongProvincialFlagIdsSplit = wrongProvincialFlagIds.Split('&');
                WrongCountries = new List<Country>();
                foreach (var stringId in wrongProvincialFlagIdsSplit)
                {
                    WrongCountries.Add(GameManager.CountryContainer.Countries[int.Parse(stringId)]);
                }
                break;
            // Same decoding, with f indexing MilitaryFlags.
            case GameManager.QuestionType.MilitaryFlag:
                ActiveCountry = GameManager.CountryContainer.Countries[(int) jsonData["m"]];
                ActiveFlag = ActiveCountry.MilitaryFlags[(int)jsonData["f"]];
                var wrongMilitaryFlagIds = (string) jsonData["w"];
                var wrongMilitaryFlagIdsSplit = wrongMilitaryFlagIds.Split('&');
                WrongCountries = new List<Country>();
                foreach (var stringId in wrongMilitaryFlagIdsSplit)
                {
                    WrongCountries.Add(GameManager.CountryContainer.Countries[int.Parse(stringId)]);
                }
                break;
        }
    }
    /// <summary>
    /// Chooses the builder for the question type; each builder appends m, f and w to RoundJson and
    /// closes the object.
    /// </summary>
    private void PrepareAssets()
    {
        switch (QuestionType)
        {
            case GameManager.QuestionType.CountryFlag:
                PrepareCountryFlagRound();
                break;
            case GameManager.QuestionType.HistoricFlag:
                PrepareCountryHistoricFlagRound();
                break;
            case GameManager.QuestionType.ProvincialFlag:
                PrepareCountryProvincialFlagRound();
                break;
            case GameManager.QuestionType.MilitaryFlag:
                PrepareCountryMilitaryFlagRound();
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private void PrepareCountryFlagRound()
    {
        ActiveCountry = GameManager.CountryContainer.GetRandomCountry(GameManager.QuestionType.CountryFlag);
        RoundJson += "\"m\":" + ActiveCountry.Id + ",";
        
        ActiveFlag = ActiveCountry.GetRandomCountryFlag();
        RoundJson += "\"f\":" + ActiveFlag.Id + ",";

        WrongCountries = new List<Country>();
        RoundJson += "\"w\":\"";
        // Keeps drawing until it has three countries that differ from the correct one and from
        // each other. The loop therefore ends only if GetRandomCountry can return at least three
        // other countries for this type.
        while (WrongCountries.Count < 3)
        {
            var country = GameManager.CountryContainer.GetRandomCountry(GameManager.QuestionType.CountryFlag);
            if (country == ActiveCountry || WrongCountries.Contains(country))
                continue;
            WrongCountries.Add(country);
            // Each id is followed by '&', so three picks leave "4&7&30&".
            RoundJson += country.Id + "&";
        }
        // Drops the last '&' and closes the w string and the object, turning the tail "4&7&30&"
        // into "4&7&30"}. The loop always adds three ids, so there is always a '&' to drop.
        RoundJson = RoundJson.Substring(0, RoundJson.Length - 1) + "\"}";
    }

    /// <summary>
    /// Same steps as the country-flag round, drawing from the historic-flag pool and picking the
    /// flag with GetRandomHistoricFlag.
    /// </summary>
    private void PrepareCountryHistoricFlagRound()
    {
        ActiveCountry = GameManager.CountryContainer.GetRandomCountry(GameManager.QuestionType.HistoricFlag);
        RoundJson += "\"m\":" + ActiveCountry.Id + ",";
        
        ActiveFlag = ActiveCountry.GetRandomHistoricFlag();
        RoundJson += "\"f\":" + ActiveFlag.Id + ",";

        WrongCountries = new List<Country>();
        RoundJson += "\"w\":\"";
        while (WrongCountries.Count < 3)
        {
            var country = GameManager.CountryContainer.GetRandomCountry(GameManager.QuestionType.HistoricFlag);
            if (country == ActiveCountry || WrongCountries.Contains(country))
                continue;
            WrongCountries.Add(country);
            RoundJson += country.Id + "&";
        }
        RoundJson = RoundJson.Substring(0, RoundJson.Length - 1) + "\"}";
    }

    /// <summary>
    /// Same steps as the country-flag round, drawing from the provincial-flag pool and picking the
    /// flag with GetRandomProvincialFlag.
    /// </summary>
    private void PrepareCountryProvincialFlagRound()
    {
        ActiveCountry = GameManager.CountryContainer.GetRandomCountry(GameManager.QuestionType.ProvincialFlag);
        RoundJson += "\"m\":" + ActiveCountry.Id + ",";
        
        ActiveFlag = ActiveCountry.GetRandomProvincialFlag();
        RoundJson += "\"f\":" + ActiveFlag.Id + ",";

        WrongCountries = new List<Country>();
        RoundJson += "\"w\":\"";
        while (WrongCountries.Count < 3)
        {
            var country = GameManager.CountryContainer.GetRandomCountry(GameManager.QuestionType.ProvincialFlag);
            if (country == ActiveCountry || WrongCountries.Contains(country))
                continue;
            WrongCountries.Add(country);
            RoundJson += country.Id + "&";
        }
        RoundJson = RoundJson.Substring(0, RoundJson.Length - 1) + "\"}";
    }

    /// <summary>
    /// Same steps as the country-flag round, drawing from the military-flag pool and picking the
    /// flag with GetRandomMilitaryFlag.
    /// </summary>
    private void PrepareCountryMilitaryFlagRound()
    {
        ActiveCountry = GameManager.CountryContainer.GetRandomCountry(GameManager.QuestionType.MilitaryFlag);
        RoundJson += "\"m\":" + ActiveCountry.Id + ",";
        
        ActiveFlag = ActiveCountry.GetRandomMilitaryFlag();
        RoundJson += "\"f\":" + ActiveFlag.Id + ",";

        WrongCountries = new List<Country>();
        RoundJson += "\"w\":\"";
        while (WrongCountries.Count < 3)
        {
            var country = GameManager.CountryContainer.GetRandomCountry(GameManager.QuestionType.MilitaryFlag);
            if (country == ActiveCountry || WrongCountries.Contains(country))
                continue;
            WrongCountries.Add(country);
            RoundJson += country.Id + "&";
        }
        RoundJson = RoundJson.Substring(0, RoundJson.Length - 1) + "\"}";
    }
}
