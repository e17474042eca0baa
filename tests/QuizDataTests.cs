/*
 * Checks that quiz rounds choose three distinct wrong countries and come back intact from their
 * JSON, and that the country container keeps the bundled data until downloaded data of the target
 * version exists.
 */
using System.IO;
using System.Linq;
using SimpleJSON;
using Xunit;

public class QuizDataTests
{
    /// <summary>
    /// The language is stored before ReInitializeQuestionData, so the reload runs with that
    /// language already set.
    /// </summary>
    private static void LoadCountries(string language)
    {
        Play.FreshGame();
        PlayerPrefsManager.SetString(PlayerPrefsManager.PlayerPrefsKey.Language, language);
        GameManager.ReInitializeQuestionData();
    }

    [Fact]
    public void RoundsHaveThreeOtherCountriesAndComeBackFromTheirJson()
    {
        LoadCountries("fr_FR");
        Assert.True(GameManager.RunningGoodCountryData);
        foreach (GameManager.QuestionType type in System.Enum.GetValues(typeof(GameManager.QuestionType)))
        {
            var round = new QuizRound(type);
            // Distinct must still give exactly three, so a duplicated wrong country would fail
            // here.
            Assert.Equal(3, round.WrongCountries.Distinct().Count());
            Assert.DoesNotContain(round.ActiveCountry, round.WrongCountries);

            // The round is rebuilt from its serialized JSON; Assert.Same requires the copy to
            // resolve to the very same flag object, not an equal one.
            var copy = new QuizRound(JSON.Parse(round.RoundJson));
            Assert.Equal(type, copy.QuestionType);
            Assert.Same(round.ActiveFlag, copy.ActiveFlag);
            Assert.Equal(round.WrongCountries, copy.WrongCountries);
        }
    }

    [Fact]
    public void NewerTargetVersionUsesDownloadedDataOnlyWhenItIsThere()
    {
        LoadCountries("en_US");
        var bundled = GameManager.CountryContainer.Countries.Count;

        // Raising the target version to 2 with no downloaded file must keep the bundled countries
        // and mark the data as not good.
        PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.TargetCountryVersion, 2);
        GameManager.CountryContainer.Load();
        Assert.False(GameManager.RunningGoodCountryData);
        Assert.Equal(bundled, GameManager.CountryContainer.Countries.Count);

        var folder = Path.Combine(UnityEngine.Application.persistentDataPath, "countrydata");
        Directory.CreateDirectory(folder);
        // Writes a version 2 data file with one country, named after the language, into
        // persistentDataPath/countrydata.
        File.WriteAllText(Path.Combine(folder, "countrydata_en_US.json"),
            "{\"version\":2,\"countries\":[{\"name\":\"Atlantis\",\"countryFlags\":[{\"name\":\"A\",\"image\":\"a\"}],\"historicFlags\":[],\"provincialFlags\":[],\"militaryFlags\":[]}]}");
        // Both the file and the external version are set before Load, after which Atlantis is the
        // only country and version 2 is running.
        PlayerPrefsManager.SetInt(PlayerPrefsManager.PlayerPrefsKey.ExternalCountryVersion, 2);
        GameManager.CountryContainer.Load();
        Assert.True(GameManager.RunningGoodCountryData);
        Assert.Equal("Atlantis", GameManager.CountryContainer.Countries.Single().Name);
        Assert.Equal(2, GameManager.RunningCountryDataVersion);
    }
}
