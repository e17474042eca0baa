using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the README does: the host program in its own process, with a data folder and
/// a command script; or, for the rules that need no scene, a fresh data folder in this process.
/// </summary>
public static class Play
{
    public static string NewDataFolder()
    {
        var folder = Path.Combine(Path.GetTempPath(), "flagquiz-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    /// <summary>Runs the host on the script and gives back what it printed.</summary>
    public static string Host(string dataFolder, params string[] commands)
    {
        using (var session = new HostSession(dataFolder))
        {
            return string.Concat(commands.Select(session.Run));
        }
    }

    /// <summary>The first launch in English, through the GDPR gate to the main menu.</summary>
    public static readonly string[] Gate =
    {
        "click EnglishButton", "wait 0.5", "toggle EuToggle", "wait 0.1", "click LocationConfirmButton", "wait 0.1",
        "toggle OlderToggle", "wait 0.1", "click AgeConfirmButton", "wait 0.1", "toggle AcceptPolicy", "wait 0.1",
        "click PolicyConfirmButton", "wait 1"
    };

    /// <summary>A device that has passed the first launch and plays from the main menu.</summary>
    public static HostSession InMainMenu(string dataFolder = null, string adResult = null)
    {
        var session = new HostSession(dataFolder ?? NewDataFolder(), adResult);
        foreach (var command in Gate) session.Run(command);
        return session;
    }

    /// <summary>From the main menu into a running single-player game.</summary>
    public static void StartQuiz(HostSession session)
    {
        session.Run("click StartGameButton");
        session.Run("wait 1");
        session.Run("click StartButton");
        session.Run("wait 3");
    }

    /// <summary>A fresh device in this process: an empty data folder and no objects.</summary>
    public static void FreshDevice()
    {
        Engine.Reset();
        Engine.DataFolder = NewDataFolder();
    }

    /// <summary>A fresh device with the persistent GameManager awake (saved state loaded).</summary>
    public static GameManager FreshGame()
    {
        FreshDevice();
        var manager = new GameObject("GameManager").AddComponent<GameManager>();
        return manager;
    }
}

/// <summary>The host program in its own process, played one command at a time.</summary>
public sealed class HostSession : IDisposable
{
    private const string Marker = "__end";
    private static readonly Lazy<ILookup<string, string>> FlagNames = new Lazy<ILookup<string, string>>(ReadFlagNames);
    private readonly Process _process;
    private readonly StringBuilder _errors = new StringBuilder();

    public HostSession(string dataFolder, string adResult = null)
    {
        DataFolder = dataFolder;
        var start = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false
        };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
        start.ArgumentList.Add("--data");
        start.ArgumentList.Add(dataFolder);
        if (adResult != null) start.Environment["AD_RESULT"] = adResult;
        _process = Process.Start(start);
        _process.ErrorDataReceived += (sender, e) => { lock (_errors) _errors.AppendLine(e.Data); };
        _process.BeginErrorReadLine();
    }

    public string DataFolder { get; }

    /// <summary>One command; gives back what the game printed for it.</summary>
    public string Run(string command)
    {
        _process.StandardInput.WriteLine(command);
        _process.StandardInput.WriteLine(Marker);
        var output = new StringBuilder();
        string line;
        while ((line = _process.StandardOutput.ReadLine()) != null && !line.Contains("unknown command " + Marker))
        {
            output.AppendLine(line);
        }
        return output.ToString();
    }

    /// <summary>Clicks the answer that names the flag shown, or one that does not.</summary>
    public string Answer(bool right)
    {
        var shown = Run("show");
        var flag = shown.Split('\n').Single(l => l.Contains("[image] Flag ")).Trim().Split(' ')[2];
        var choice = shown.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("[button] Choice"))
            .First(l => FlagNames.Value[flag].Any(n => l.Contains("\"" + n + "\"")) == right).Split(' ')[1];
        return Run("click " + choice);
    }

    public void Dispose()
    {
        _process.StandardInput.WriteLine("quit");
        _process.WaitForExit();
        lock (_errors) Assert.False(_errors.ToString().Contains("Exception"), _errors.ToString());
    }

    private static ILookup<string, string> ReadFlagNames()
    {
        var names = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), "countrydata_*.json")
            .SelectMany(file => JsonDocument.Parse(File.ReadAllText(file)).RootElement.GetProperty("countries").EnumerateArray())
            .SelectMany(country => new[] { "countryFlags", "historicFlags", "provincialFlags", "militaryFlags" }
                .SelectMany(kind => country.GetProperty(kind).EnumerateArray()));
        return names.ToLookup(f => f.GetProperty("image").GetString(), f => f.GetProperty("name").GetString());
    }
}
