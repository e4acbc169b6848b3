namespace Cursors2
{
    using System.Windows.Forms;

    /// <summary>
    /// The cursor part of a session's drawing settings: the cursor shown over what the settings
    /// apply to. There are no cursor files, so the cursor is one of the system cursors.
    /// </summary>
    internal class CursorInfo
    {
        private Cursor cursor;

        private CursorInfo(Cursor cursor)
        {
            this.cursor = cursor;
        }

        /// <summary>
        /// Copies the cursor of <paramref name="source"/>. A null source gives the default
        /// settings, so a copy of a state that holds no cursor settings is still usable.
        /// </summary>
        internal CursorInfo(CursorInfo source)
        {
            this.cursor = source != null ? source.cursor : Cursors.Default;
        }

        /// <summary>
        /// The cursor these settings show.
        /// </summary>
        internal Cursor Cursor
        {
            get
            {
                return this.cursor;
            }
        }

        /// <summary>
        /// Default settings: the ordinary pointer.
        /// </summary>
        internal static CursorInfo CreateDefault()
        {
            return new CursorInfo(Cursors.Default);
        }
    }
}
