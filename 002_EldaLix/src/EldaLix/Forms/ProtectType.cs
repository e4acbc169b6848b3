using System;

namespace EldaLix.Forms
{
    /// <summary>
    /// Edits that are refused, for the whole control or for one element type.
    /// </summary>
    [Flags]
    public enum ProtectType
    {
        /// <summary>
        /// Nothing is protected.
        /// </summary>
        None = 0,
        /// <summary>
        /// Elements cannot be deleted.
        /// </summary>
        Delete = 1,
        /// <summary>
        /// The nodes of elements cannot be edited.
        /// </summary>
        NodeEdit = 2
    }
}
