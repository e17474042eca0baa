using Util = GooglePlayGames.OurUtils.Logger;

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Gravity used for pop-ups.
    /// </summary>
    public enum Gravity
    {
        /// <summary>
        /// Top.
        /// </summary>
        TOP = 48,

        /// <summary>
        /// Bottom.
        /// </summary>
        BOTTOM = 80,

        /// <summary>
        /// Left.
        /// </summary>
        LEFT = 3,

        /// <summary>
        /// Right.
        /// </summary>
        RIGHT = 5,

        /// <summary>
        /// Center_ horizontal.
        /// </summary>
        CENTER_HORIZONTAL = 1
    }
}
