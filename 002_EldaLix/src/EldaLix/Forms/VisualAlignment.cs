using System;

namespace EldaLix.Forms
{
    /// <summary>
    /// What the mouse snaps to while drawing and moving, one bit per target.
    /// </summary>
    [Flags]
    public enum VisualAlignment
    {
        /// <summary>
        /// The edges and centres of other elements.
        /// </summary>
        Element = 1,
        /// <summary>
        /// The grid.
        /// </summary>
        Grid = 2,
        /// <summary>
        /// The guides.
        /// </summary>
        Guide = 4,
        /// <summary>
        /// Elements, grid and guides.
        /// </summary>
        All = Element | Grid | Guide
    }
}
