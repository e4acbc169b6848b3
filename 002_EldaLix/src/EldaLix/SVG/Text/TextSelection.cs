using System;

namespace EldaLix.SVG.Text
{
    /// <summary>
    /// The selected range of a text block's text, as a start index and a length. The range
    /// before the last change is kept, so a handler of <see cref="SelectionChanged"/> can repaint
    /// both the old and the new range.
    /// </summary>
    public class TextSelection
    {
        private int start;
        private int length;
        private int previousStart;
        private int previousLength;

        /// <summary>
        /// Raised after the range changed.
        /// </summary>
        public event EventHandler SelectionChanged;

        /// <summary>
        /// An empty range at index 0.
        /// </summary>
        public TextSelection()
        {
        }

        /// <summary>
        /// Sets the range. Setting the range it already has changes nothing and raises no event.
        /// </summary>
        public void Set(int start, int length)
        {
            if (this.start == start && this.length == length)
            {
                return;
            }
            previousStart = this.start;
            previousLength = this.length;
            this.start = start;
            this.length = length;
            if (SelectionChanged != null)
            {
                SelectionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The index of the first selected character.
        /// </summary>
        public int GetStart()
        {
            return start;
        }

        /// <summary>
        /// The number of selected characters.
        /// </summary>
        public int GetLength()
        {
            return length;
        }

        /// <summary>
        /// The start of the range before the last change.
        /// </summary>
        public int GetPreviousStart()
        {
            return previousStart;
        }

        /// <summary>
        /// The length of the range before the last change.
        /// </summary>
        public int GetPreviousLength()
        {
            return previousLength;
        }

        /// <summary>
        /// Whether no character is selected.
        /// </summary>
        public bool IsEmpty()
        {
            return length == 0;
        }
    }
}
