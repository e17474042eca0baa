// Stand-in for the PaperPlaneTools rating prompt (RateBox, IAlertPlatformAdapter): a plain
// stand-in written for this project from its callers. RateBox counts what the game asks for and
// shows its prompt through the adapter that the game assigns (the rate prefab's component);
// the player's answer (rate, later, never) is recorded, and rating opens the store page.
using UnityEngine;

namespace PaperPlaneTools
{
    /// <summary>What shows the prompt: the adapter shows it and passes the player's answer to RateBox.</summary>
    public interface IAlertPlatformAdapter
    {
        void Show();

        void Dismiss();
    }

    public class RateBox
    {
        private static RateBox _instance;

        public static RateBox Instance => _instance ?? (_instance = new RateBox());

        /// <summary>Where the prompt shows; the game assigns its rate prefab's adapter. Without one the prompt is only counted.</summary>
        public IAlertPlatformAdapter AlertAdapter { get; set; }

        /// <summary>Setting: the store page that rating opens.</summary>
        public string StoreUrl { get; set; } = "market://details?id=YOUR_PACKAGE_NAME";

        /// <summary>Number of Show calls (the game's automatic requests).</summary>
        public int ShowCalls { get; private set; }

        /// <summary>Number of ForceShow calls (the player's own requests).</summary>
        public int ForceShowCalls { get; private set; }

        /// <summary>Number of times the prompt actually came up.</summary>
        public int PromptsShown { get; private set; }

        /// <summary>The player chose to rate (the store page was opened).</summary>
        public bool Rated { get; private set; }

        /// <summary>The player chose never to be asked again.</summary>
        public bool Declined { get; private set; }

        /// <summary>The player chose to be reminded later: Show asks no more in this run.</summary>
        public bool Postponed { get; private set; }

        /// <summary>Shows the prompt unless the player already answered it (rate, never, later) in this run.</summary>
        public void Show()
        {
            ShowCalls++;
            if (!Rated && !Declined && !Postponed) Present();
        }

        /// <summary>Shows the prompt whatever the player answered before.</summary>
        public void ForceShow()
        {
            ForceShowCalls++;
            Present();
        }

        /// <summary>The player's answer: rate now.</summary>
        public void Rate()
        {
            Rated = true;
            Close();
            Application.OpenURL(StoreUrl);
        }

        /// <summary>The player's answer: remind me later.</summary>
        public void RemindLater()
        {
            Postponed = true;
            Close();
        }

        /// <summary>The player's answer: never ask again.</summary>
        public void Never()
        {
            Declined = true;
            Close();
        }

        private void Present()
        {
            PromptsShown++;
            if (HasAdapter()) AlertAdapter.Show();
        }

        private void Close()
        {
            if (HasAdapter()) AlertAdapter.Dismiss();
        }

        /// <summary>An adapter whose object was destroyed (scene change) counts as none.</summary>
        private bool HasAdapter()
        {
            return AlertAdapter != null && !(AlertAdapter is Object o && o == null);
        }
    }
}
