using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the README does: the host program in its own process, with a data folder and
/// a command script; or, for the rules that need no scene, a fresh data folder in this process.
/// </summary>
public static class Play
{
    /// <summary>Where no backend listens: a device without network, unless a test starts one.</summary>
    private static readonly string Offline = "http://127.0.0.1:" + FreePort() + "/";

    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void StartOffline()
    {
        Environment.SetEnvironmentVariable("GAMESPARKS_URL", Offline);
    }

    /// <summary>The backend stand-in on a free loopback port, for the game here and the hosts started until it is disposed.</summary>
    public static OnlineBackend Backend()
    {
        return new OnlineBackend("http://127.0.0.1:" + FreePort() + "/");
    }

    /// <summary>Serves the files of a folder over HTTP on loopback (the game's download addresses point here in tests).</summary>
    public sealed class FileServer : IDisposable
    {
        private readonly System.Net.HttpListener _listener = new System.Net.HttpListener();

        public FileServer(string folder)
        {
            Url = "http://127.0.0.1:" + FreePort() + "/";
            _listener.Prefixes.Add(Url);
            _listener.Start();
            System.Threading.Tasks.Task.Run(() =>
            {
                while (_listener.IsListening)
                {
                    System.Net.HttpListenerContext context;
                    try
                    {
                        context = _listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    var file = Path.Combine(folder, Path.GetFileName(context.Request.Url.AbsolutePath));
                    if (File.Exists(file))
                    {
                        context.Response.OutputStream.Write(File.ReadAllBytes(file));
                    }
                    else
                    {
                        context.Response.StatusCode = 404;
                    }
                    context.Response.Close();
                }
            });
        }

        public string Url { get; }

        public void Dispose()
        {
            _listener.Close();
        }
    }

    public sealed class OnlineBackend : IDisposable
    {
        public OnlineBackend(string url)
        {
            Server = new GameSparksServer.GameSparksBackend(url);
            Server.Start();
            Environment.SetEnvironmentVariable("GAMESPARKS_URL", url);
        }

        public GameSparksServer.GameSparksBackend Server { get; }

        public void Dispose()
        {
            Server.Dispose();
            Environment.SetEnvironmentVariable("GAMESPARKS_URL", Offline);
        }
    }

    public static int FreePort()
    {
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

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
            return session.Run(commands);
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
        session.Run(Gate);
        return session;
    }

    /// <summary>Coins and experience on the device before the game starts.</summary>
    public static string DeviceWith(int coins, int xp = 0)
    {
        var data = Play.NewDataFolder();
        using (var session = InMainMenu(data))
        {
        }
        Engine.Reset();
        Engine.DataFolder = data;
        var manager = new GameObject("GameManager").AddComponent<GameManager>();
        new GameObject("GSAuthentication").AddComponent<GSAuthentication>();
        GameManager.AvailableCoins = coins;
        GameManager.CurrentGameState.IncreaseXpAndCheckLevelup(xp);
        Engine.Reset();
        return data;
    }

    /// <summary>One right answer, then a wrong one: the game is over with one point.</summary>
    public static void PlayToGameOverWithOnePoint(IDevice session)
    {
        session.Answer(true);
        session.Run("wait 6");
        session.Answer(false);
        session.Run("wait 6");
    }

    /// <summary>Sends a request to the backend as the client does, e.g. to set up other players.</summary>
    public static JsonObject Request(OnlineBackend backend, JsonObject request)
    {
        using (var client = new System.Net.Http.HttpClient())
        {
            var content = new System.Net.Http.StringContent(request.ToJsonString(), Encoding.UTF8, "application/json");
            var reply = client.PostAsync(backend.Server.Url + "rs", content).Result.Content.ReadAsStringAsync().Result;
            return JsonNode.Parse(reply).AsObject();
        }
    }

    /// <summary>Another player, signed in on a device of its own, with a username; gives back its auth token.</summary>
    public static string OtherPlayer(OnlineBackend backend, string name, string password = "secret")
    {
        var token = (string)Request(backend, new JsonObject { ["@class"] = ".DeviceAuthenticationRequest", ["deviceId"] = Guid.NewGuid().ToString() })["authToken"];
        Request(backend, new JsonObject { ["@class"] = ".ChangeUserDetailsRequest", ["authToken"] = token, ["userName"] = name, ["displayName"] = name, ["newPassword"] = password });
        return token;
    }

    /// <summary>The player of the token invites the player of that id to a private duel.</summary>
    public static JsonObject Invite(OnlineBackend backend, string token, string userId)
    {
        return Request(backend, new JsonObject { ["@class"] = ".CreateChallengeRequest", ["authToken"] = token, ["accessType"] = "PRIVATE", ["challengeShortCode"] = "duel", ["maxPlayers"] = 2, ["minPlayers"] = 2, ["usersToChallenge"] = new JsonArray(userId) });
    }

    /// <summary>A device that signs in with the username and password of another one at its next start.</summary>
    public static void SignInAs(string data, string username, string password)
    {
        File.Delete(Path.Combine(data, "gamesparks.json"));
        var prefs = JsonNode.Parse(File.ReadAllText(Path.Combine(data, "playerprefs.json")));
        prefs["UsernamePasswordSet"] = 1;
        prefs["Username"] = username;
        prefs["GeneratedPassword"] = password;
        File.WriteAllText(Path.Combine(data, "playerprefs.json"), prefs.ToJsonString());
    }

    /// <summary>A device past the first launch whose next start signs in as a registered player of that name.</summary>
    public static string RegisteredDevice(OnlineBackend backend, string name)
    {
        var data = NewDataFolder();
        InMainMenu(data).Dispose();
        OtherPlayer(backend, name);
        SignInAs(data, name, "secret");
        return data;
    }

    /// <summary>What the device keeps of its sign-in (gamesparks.json): "userId", "authToken".</summary>
    public static string Device(string dataFolder, string key)
    {
        return (string)JsonNode.Parse(File.ReadAllText(Path.Combine(dataFolder, "gamesparks.json")))[key];
    }

    /// <summary>From the main menu into a running single-player game.</summary>
    public static void StartQuiz(IDevice device)
    {
        device.Run("click StartGameButton", "wait 1", "click StartButton", "wait 3");
    }

    private static readonly Lazy<ILookup<string, string>> FlagNames = new Lazy<ILookup<string, string>>(ReadFlagNames);

    /// <summary>The answer button that names the flag shown (as a player sees it), or one that does not.</summary>
    public static string Choice(string shown, bool right)
    {
        var flag = shown.Split('\n').Single(l => l.Contains("[image] Flag ")).Trim().Split(' ')[2];
        return shown.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("[button] Choice"))
            .First(l => FlagNames.Value[flag].Any(n => l.Contains("\"" + n + "\"")) == right).Split(' ')[1];
    }

    private static ILookup<string, string> ReadFlagNames()
    {
        var names = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), "countrydata_*.json")
            .SelectMany(file => JsonDocument.Parse(File.ReadAllText(file)).RootElement.GetProperty("countries").EnumerateArray())
            .SelectMany(country => new[] { "countryFlags", "historicFlags", "provincialFlags", "militaryFlags" }
                .SelectMany(kind => country.GetProperty(kind).EnumerateArray()));
        return names.ToLookup(f => f.GetProperty("image").GetString(), f => f.GetProperty("name").GetString());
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

/// <summary>A device the test plays on: the host program in its own process, or the game in this one.</summary>
public interface IDevice : IDisposable
{
    string DataFolder { get; }

    /// <summary>Runs the commands; gives back what the game printed for them.</summary>
    string Run(params string[] commands);

    /// <summary>Clicks the answer that names the flag shown, or one that does not.</summary>
    string Answer(bool right);
}

/// <summary>The host program in its own process, played one command at a time.</summary>
public sealed class HostSession : IDevice
{
    private const string Marker = "__end";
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

    public string Run(params string[] commands)
    {
        var output = new StringBuilder();
        foreach (var command in commands)
        {
            _process.StandardInput.WriteLine(command);
            _process.StandardInput.WriteLine(Marker);
            string line;
            while ((line = _process.StandardOutput.ReadLine()) != null && !line.Contains("unknown command " + Marker))
            {
                output.AppendLine(line);
            }
        }
        return output.ToString();
    }

    public string Answer(bool right)
    {
        return Run("click " + Play.Choice(Run("show"), right));
    }

    public void Dispose()
    {
        _process.StandardInput.WriteLine("quit");
        _process.WaitForExit();
        lock (_errors) Assert.False(_errors.ToString().Contains("Exception"), _errors.ToString());
    }
}

/// <summary>The game in this process, as the host joins it, played one command at a time.</summary>
public sealed class LocalGame : IDevice
{
    private readonly StringWriter _output = new StringWriter();
    private readonly StringWriter _errors = new StringWriter();
    private readonly Host.Game _game;

    public LocalGame(string dataFolder = null)
    {
        DataFolder = dataFolder ?? Play.NewDataFolder();
        Console.SetError(_errors);
        _game = new Host.Game(DataFolder, _output);
    }

    public string DataFolder { get; }

    /// <summary>A device that has passed the first launch and plays from the main menu.</summary>
    public static LocalGame InMainMenu(string dataFolder = null)
    {
        var game = new LocalGame(dataFolder);
        game.Run(Play.Gate);
        return game;
    }

    public string Answer(bool right)
    {
        return Run("click " + Play.Choice(Run("show"), right));
    }

    public string Run(params string[] commands)
    {
        _output.GetStringBuilder().Clear();
        foreach (var command in commands)
        {
            _game.Execute(command);
        }
        return _output.ToString();
    }

    public void Dispose()
    {
        Assert.False(_errors.ToString().Contains("Exception"), _errors.ToString());
    }
}
