/*
 * Drives the game from text commands on a simulated clock. The constructor prepares the engine,
 * registers the scenes, loads scene 0 and runs one frame. Execute splits each line into a verb, a
 * name and a rest, finds the matching active UI component by name and acts on it. Errors go to the
 * same writer the engine uses. Destroyed objects are flushed after each handled command, so the
 * next command sees the updated scene, and time moves only through Wait.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Does Unity's part for the game: registers the scenes and prefabs, loads scene 0, runs the
    /// frame loop on a simulated clock and carries out the typed commands.
    /// </summary>
    public class Game
    {
        /// <summary>
        /// One frame is about 0.0333 seconds, so one simulated second is 30 ticks.
        /// </summary>
        public const float FrameSeconds = 1f / 30f;

        private readonly TextWriter _output;

        public Game(string dataFolder, TextWriter output)
        {
            _output = output;
            Directory.CreateDirectory(dataFolder);
            Engine.Reset();
            Engine.DataFolder = dataFolder;
            Engine.Output = output;
            // The ad service's answer, for trying what happens when an ad is skipped or fails.
            var adResult = Environment.GetEnvironmentVariable("AD_RESULT");
            // The value must match a ShowResult member name exactly. Enum.Parse throws for any
            // other text, so a bad AD_RESULT makes the constructor fail. When the variable is
            // unset, the ad result is not touched.
            if (adResult != null) UnityEngine.Advertisements.Advertisement.NextResult = Enum.Parse<UnityEngine.Advertisements.ShowResult>(adResult);
            Scenes.Register();
            Engine.LoadScene(0);
            Engine.Tick(FrameSeconds);
        }

        /// <summary>Carries out one command line; false once the game is to end.</summary>
        public bool Execute(string line)
        {
            // The line splits into at most three parts: verb, name and everything after. For
            // example, "type NameInputField John Smith" gives the rest "John Smith" with its space
            // kept, and missing parts become empty strings below.
            var parts = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with # do nothing, and they also skip the flush at
            // the end.
            if (parts.Length == 0 || parts[0].StartsWith("#")) return true;
            var name = parts.Length > 1 ? parts[1] : "";
            var rest = parts.Length > 2 ? parts[2] : "";
            switch (parts[0])
            {
                case "show":
                    _output.Write(Ui.Show());
                    break;
                case "click":
                    var button = Find<Button>(name);
                    if (button == null) break;
                    if (!button.interactable) Error("button " + name + " is not interactable");
                    else Engine.Guard(button.onClick.Invoke);
                    break;
                case "type":
                    var input = Find<TMP_InputField>(name);
                    // With no text after the name, rest is empty, so the field is set to the empty
                    // string.
                    if (input != null) Engine.Guard(() => input.text = rest);
                    break;
                case "toggle":
                    var toggle = Find<Toggle>(name);
                    if (toggle != null) Engine.Guard(() => toggle.isOn = !toggle.isOn);
                    break;
                case "select":
                    int option;
                    // For select, the option index is the third part, as in "select
                    // LanguageDropdown 2".
                    if (!int.TryParse(rest, out option)) Error("select needs an option index");
                    else Select(name, option);
                    break;
                case "wait":
                    float seconds;
                    // Wait reads its seconds from the second part, as in "wait 1.5". The invariant
                    // culture keeps the dot as the decimal separator whatever the machine's
                    // locale.
                    if (!float.TryParse(name, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) Error("wait needs seconds");
                    else Wait(seconds);
                    break;
                case "quit":
                    // Quit returns before the flush below, while every other command, failed ones
                    // included, reaches it.
                    return false;
                default:
                    Error("unknown command " + parts[0]);
                    break;
            }
            Engine.FlushDestroyed();
            return true;
        }

        public void Wait(float seconds)
        {
            // Seconds are rounded to whole frames. Wait(1) runs 30 ticks, and Wait(0.01) gives
            // 0.3, which rounds to 0, so no tick runs. Zero or negative seconds also run none.
            for (var frames = (int)Math.Round(seconds / FrameSeconds); frames > 0; frames--)
                Engine.Tick(FrameSeconds);
        }

        private void Select(string name, int option)
        {
            var uiDropdown = Ui.Active<Dropdown>().FirstOrDefault(d => d.name == name);
            var tmpDropdown = Ui.Active<TMP_Dropdown>().FirstOrDefault(d => d.name == name);
            // Both lists are searched first. If a UnityEngine.UI Dropdown and a TMP_Dropdown share
            // the name, only the Dropdown is set.
            if (uiDropdown != null) Engine.Guard(() => uiDropdown.value = option);
            else if (tmpDropdown != null) Engine.Guard(() => tmpDropdown.value = option);
            else Error("no active dropdown named " + name);
        }

        private T Find<T>(string name) where T : Behaviour
        {
            // Only active components are searched, and the first one with that name wins. The
            // error is written here, so callers just stop on null.
            var found = Ui.Active<T>().FirstOrDefault(c => c.name == name);
            if (found == null) Error("no active " + typeof(T).Name + " named " + name);
            return found;
        }

        private void Error(string message)
        {
            _output.WriteLine("error: " + message);
        }
    }
}
