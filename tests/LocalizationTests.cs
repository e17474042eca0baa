using System.Globalization;
using System.Linq;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The language dropdown of the options, and the I2 package components that no scene holds.</summary>
public class LocalizationTests
{
    [Fact]
    public void TheOptionsLanguageDropdownSwitchesTheTexts()
    {
        using (var game = LocalGame.InMainMenu())
        {
            var options = game.Run("click OptionsButton", "wait 1", "show");
            Assert.Contains("[dropdown] LanguageDropdown 0 \"English\"", options);
            Assert.Contains("CloudSaveLabel: \"Use cloud save\"", options);

            options = game.Run("select LanguageDropdown 2", "show");
            Assert.Contains("[dropdown] LanguageDropdown 2 \"French\"", options);
            Assert.Contains("CloudSaveLabel: \"Utiliser la sauvegarde cloud\"", options);
            Assert.Equal("fr_FR", PlayerPrefsManager.GetString(PlayerPrefsManager.PlayerPrefsKey.Language));
            Assert.Contains("[button] StartGameButton \"Jouer\"", game.Run("click HomeButton", "wait 1", "show"));
        }
    }

    [Fact]
    public void SetLanguageDropdownListsTheLanguagesAndSwitches()
    {
        Play.FreshDevice();
        var dropdown = new GameObject("Languages").AddComponent<Dropdown>();
        dropdown.gameObject.AddComponent<SetLanguageDropdown>();
        Assert.Equal(new[] { "English", "German", "French", "Turkish", "Korean" }, dropdown.options.Select(o => o.text));
        dropdown.value = 3;
        Assert.Equal("Turkish", LocalizationManager.CurrentLanguage);
    }

    [Fact]
    public void LocalizeDropdownTranslatesItsOptionsAtEachSwitch()
    {
        Play.FreshDevice();
        var dropdown = new GameObject("Answers").AddComponent<Dropdown>();
        dropdown.gameObject.AddComponent<LocalizeDropdown>()._Terms.AddRange(new[] { "Yes", "No" });
        Engine.Tick(0.1f);
        Assert.Equal(new[] { "Yes", "No" }, dropdown.options.Select(o => o.text));
        LocalizationManager.CurrentLanguage = "German";
        Assert.Equal(new[] { "Ja", "Nein" }, dropdown.options.Select(o => o.text));
    }

    [Fact]
    public void LocalizationParamsManagerFillsTheParametersOfItsText()
    {
        WithTerm("Hello {[NAME]}", text =>
        {
            var parameters = text.gameObject.AddComponent<LocalizationParamsManager>();
            parameters.SetParameterValue("NAME", "Ada");
            Assert.Equal("Hello Ada", text.text);
            parameters.SetParameterValue("NAME", "Bob");
            Assert.Equal("Hello Bob", text.text);
        });
    }

    private class LevelParameter : RegisterGlobalParameters
    {
        public override string GetParameterValue(string ParamName) => ParamName == "LEVEL" ? "7" : null;
    }

    [Fact]
    public void RegisterGlobalParametersFillsEveryTextWhileEnabled()
    {
        WithTerm("Level {[LEVEL]}", text =>
        {
            var global = new GameObject("Parameters").AddComponent<LevelParameter>();
            Assert.Equal("Level 7", text.text);
            Assert.Equal("Level 7", (string)(LocalizedString)"Test");
            global.gameObject.SetActive(false);
            Assert.Equal("Level {[LEVEL]}", (string)(LocalizedString)"Test");
        });
    }

    [Fact]
    public void AutoChangeCultureInfoMakesTheCultureFollowTheLanguage()
    {
        Play.FreshDevice();
        var culture = CultureInfo.CurrentCulture;
        try
        {
            new GameObject("Culture").AddComponent<AutoChangeCultureInfo>();
            Engine.Tick(0.1f);
            Assert.Equal("en", CultureInfo.CurrentCulture.Name);
            LocalizationManager.CurrentLanguage = "French";
            Assert.Equal("fr", CultureInfo.CurrentCulture.Name);
        }
        finally
        {
            LocalizationManager.EnableChangingCultureInfo(false);
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void LocalizedStringTranslatesWhenConverted()
    {
        Play.FreshDevice();
        LocalizedString play = "Play";
        Assert.Equal("Play", (string)play);
        LocalizationManager.CurrentLanguage = "Turkish";
        Assert.Equal("Oyna", (string)play);
    }

    /// <summary>A fresh device whose terms include "Test" (English only), shown by a Localize text; the terms file alone again afterwards.</summary>
    private static void WithTerm(string english, System.Action<TextMeshProUGUI> test)
    {
        Play.FreshDevice();
        LocalizationManager.Sources.Add(LanguageSource.FromJson(
            "{\"languages\":[{\"name\":\"English\",\"code\":\"en\"}],\"terms\":{\"Test\":[\"" + english + "\"]}}"));
        try
        {
            var text = new GameObject("Text").AddComponent<TextMeshProUGUI>();
            text.gameObject.AddComponent<Localize>().Term = "Test";
            test(text);
        }
        finally
        {
            LocalizationManager.UpdateSources();
        }
    }
}
