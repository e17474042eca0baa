using Util = GooglePlayGames.OurUtils.Logger;

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// VideoCaptureMode describes the mode of video capture.
    /// </summary>
    public enum VideoCaptureMode
    {
        /// <summary>
        /// Unknown mode, included for completeness and to allow the developer
        /// to differentiate between an Unknown value and a default value.
        /// </summary>
        Unknown = -1,

        /// <summary>
        /// Video captured will be saved to the device.
        /// </summary>
        File = 0,

        /// <summary>
        /// Video captured will be streamed.
        /// </summary>
        Stream = 1,
    }
}
