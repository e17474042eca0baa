using Xunit;

public class GdprTests
{
    [Fact]
    public void ChildSkipsThePrivacyPolicyAndNonEuWinsWhenBothRegionsAreTicked()
    {
        using var game = new LocalGame();
        var output = game.Run("click EnglishButton", "wait 0.1", "toggle EuToggle", "toggle NonEuToggle", "wait 0.1",
            "click LocationConfirmButton", "wait 0.1", "show", "toggle YoungerToggle", "wait 0.1", "click AgeConfirmButton", "wait 0.1");

        Assert.Contains("AgeQuestion: \"Are you younger than 13 years old?\"", output);
        Assert.DoesNotContain("PolicyConfirmButton", output);
        Assert.True(GdprPrefsManager.IsPlayerChild());
        Assert.True(GdprPrefsManager.IsGdprGatePassed());
        game.Run("wait 0.1");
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
