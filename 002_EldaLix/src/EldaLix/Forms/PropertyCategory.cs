using System;

namespace EldaLix.Forms
{
    /// <summary>
    /// The groups of element properties the document offers by default, one bit per group.
    /// </summary>
    [Flags]
    public enum PropertyCategory
    {
        /// <summary>
        /// Every one of the seven property groups.
        /// </summary>
        All = 127
    }
}
