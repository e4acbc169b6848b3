using System;

namespace EldaLix.SVG.Text
{
    /// <summary>
    /// How an element takes part in editing.
    /// </summary>
    [Flags]
    public enum LinkTarget
    {
        /// <summary>
        /// The element is edited normally.
        /// </summary>
        None = 0,
        /// <summary>
        /// The element cannot be hit or selected with the mouse.
        /// </summary>
        Locked = 1
    }
}
