using System.Collections.Generic;

namespace EldaLix.SVG.Interface.DataType
{
    /// <summary>
    /// The pieces a text renderer drew in its last full pass, kept so that a redraw from the
    /// cache paints the same paths with the same pens and brushes.
    /// </summary>
    internal class PathStore
    {
        private List<global::RenderCaching.ElementStyle> entries;

        /// <summary>
        /// Creates an empty store.
        /// </summary>
        internal PathStore()
        {
            entries = new List<global::RenderCaching.ElementStyle>();
        }

        /// <summary>
        /// The stored pieces in drawing order; each is a <see cref="PathEntry"/>.
        /// </summary>
        internal List<global::RenderCaching.ElementStyle> Entries
        {
            get { return entries; }
        }
    }
}
