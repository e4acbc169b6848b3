using System;

namespace EldaLix.SVG.Document
{
    /// <summary>
    /// Options of the canvas that the document takes over when it is attached to it. The canvas
    /// tests single bits, so every member is a bit of its own.
    /// </summary>
    [Flags]
    public enum ConnectionFlags
    {
        /// <summary>
        /// The canvas offers no thumbnail view.
        /// </summary>
        DisableThumbnail = 1,

        /// <summary>
        /// Style sheets and style elements are not applied to the elements of the document.
        /// </summary>
        Marker = 2
    }
}
