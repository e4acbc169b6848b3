using System;
using ReferenceModel;

namespace Templating
{
    /// <summary>
    /// The style sheet being parsed, as seen by the parsers of its items: relative locations
    /// resolve against <see cref="Href"/>, and imported sheets inherit its media type and title.
    /// </summary>
    internal interface ParseContext : IReference
    {
        /// <summary>
        /// Gets the location of the style sheet, or null when it has none.
        /// </summary>
        Uri Href { get; }

        /// <summary>
        /// Gets the title of the style sheet.
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Gets the media type the style sheet applies to.
        /// </summary>
        string GetMediaType();
    }
}
