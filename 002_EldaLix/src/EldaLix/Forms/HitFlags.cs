using System;

namespace EldaLix.Forms
{
    /// <summary>
    /// The axes on which a point was snapped to a guide. Horizontal and Vertical are the same bits
    /// as X and Y: a point snapped horizontally has its x coordinate fixed.
    /// </summary>
    [Flags]
    public enum HitFlags
    {
        /// <summary>
        /// No axis was snapped.
        /// </summary>
        None = 0,
        /// <summary>
        /// The x coordinate was snapped to a vertical guide.
        /// </summary>
        X = 1,
        /// <summary>
        /// The y coordinate was snapped to a horizontal guide.
        /// </summary>
        Y = 2,
        /// <summary>
        /// Same as <see cref="X"/>.
        /// </summary>
        Horizontal = X,
        /// <summary>
        /// Same as <see cref="Y"/>.
        /// </summary>
        Vertical = Y
    }
}
