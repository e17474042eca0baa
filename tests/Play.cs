using System;
using System.Diagnostics;
using System.IO;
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
        using (var process = Process.Start(start))
        {
            process.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
            process.StandardInput.Close();
            var errors = process.StandardError.ReadToEndAsync();
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            errors.Wait();
            Assert.DoesNotContain("Exception", errors.Result);
            return output;
        }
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
