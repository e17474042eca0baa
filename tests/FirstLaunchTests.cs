using System.Linq;
using System.IO;
using Xunit;

public class FirstLaunchTests
{
    private static readonly string[] GdprGateAsAdult =
    {
        "toggle EuToggle", "wait 0.1", "click LocationConfirmButton", "wait 0.1", "show",
        "toggle OlderToggle", "wait 0.1", "click AgeConfirmButton", "wait 0.1",
        "click ReadPrivacyPolicyButton", "toggle AcceptPolicy", "wait 0.1", "click PolicyConfirmButton", "wait 0.5"
    };

    [Fact]
    public void LanguageAndGdprGateAreAskedOnceThenSkipped()
    {
        var data = Play.NewDataFolder();
        var first = Play.Host(data, new[] { "show", "click GermanButton", "wait 0.5", "show" }
            .Concat(GdprGateAsAdult).Concat(new[] { "show" }).ToArray());

        Assert.Contains("[button] KoreanButton", first);
        Assert.Contains("[button] LocationConfirmButton \"OK\" (disabled)", first);
        Assert.Contains("AgeQuestion: \"Bist du jünger als 16 Jahre?\"", first);
        Assert.Contains("open url: https://www.publisher.example/privacy-policy/", first);
        Assert.Contains("[button] StartGameButton", first);
        var prefs = File.ReadAllText(Path.Combine(data, "playerprefs.json"));
        Assert.Contains("\"Language\":\"de_DE\"", prefs);
        Assert.Contains("\"GdprGatePassed\":1", prefs);
        Assert.Contains("\"PlayerIsChild\":0", prefs);

        var second = Play.Host(data, "wait 0.1", "show");
        Assert.DoesNotContain("KoreanButton", second);
        Assert.DoesNotContain("AgeQuestion", second);
        Assert.Contains("[button] StartGameButton", second);
    }
}
