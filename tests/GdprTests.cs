using System.IO;
using Host;
using Xunit;

public class GdprTests
{
    [Fact]
    public void ChildSkipsThePrivacyPolicyAndNonEuWinsWhenBothRegionsAreTicked()
    {
        var output = new StringWriter();
        var game = new Game(Play.NewDataFolder(), output);
        foreach (var line in new[]
                 {
                     "click EnglishButton", "wait 0.1", "toggle EuToggle", "toggle NonEuToggle", "wait 0.1",
                     "click LocationConfirmButton", "wait 0.1", "show", "toggle YoungerToggle", "wait 0.1",
                     "click AgeConfirmButton", "wait 0.1"
                 })
        {
            game.Execute(line);
        }

        Assert.Contains("AgeQuestion: \"Are you younger than 13 years old?\"", output.ToString());
        Assert.DoesNotContain("PolicyConfirmButton", output.ToString());
        Assert.True(GdprPrefsManager.IsPlayerChild());
        Assert.True(GdprPrefsManager.IsGdprGatePassed());
        game.Wait(0.1f);
        Assert.Equal(1, UnityEngine.Engine.ActiveScene);
    }

    [Fact]
    public void ConsentIsUnansweredUntilGrantedOrDeclined()
    {
        Play.FreshDevice();
        var key = GdprPrefsManager.GdprPrefsKey.GamesparksConsentGranted;
        Assert.True(GdprPrefsManager.IsConsentUnanswered(key));
        Assert.False(GdprPrefsManager.IsConsentGranted(key));

        GdprPrefsManager.SaveDeclinedConsent(key);
        Assert.False(GdprPrefsManager.IsConsentUnanswered(key));
        Assert.False(GdprPrefsManager.IsConsentGranted(key));

        GdprPrefsManager.SaveGrantedConsent(key);
        Assert.True(GdprPrefsManager.IsConsentGranted(key));
        Assert.False(GdprPrefsManager.IsPlayerChild());
    }
}
