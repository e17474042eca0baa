using Util = GooglePlayGames.OurUtils.Logger;

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// VideoCaptureOverlayState describes the current state of the video capture overlay.
    /// </summary>
    public enum VideoCaptureOverlayState
    {
        /// <summary>
        /// Unknown state, included for completeness and to allow the developer
        /// to differentiate between an Unknown value and a default value.
        /// </summary>
        Unknown = -1,

        /// <summary>
        /// Video capture overlay is shown.
        /// </summary>
        Shown = 1,

        /// <summary>
        /// Video capture has started.
        /// </summary>
        Started = 2,

        /// <summary>
        /// Video capture has ended.
        /// </summary>
        Stopped = 3,

        /// <summary>
        /// Video capture overlay is dismissed.
        /// </summary>
        Dismissed = 4,
    }
}
