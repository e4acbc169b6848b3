using System;
using System.Collections.Generic;
using DataEvents;
using SvgTextEditing;

namespace TextEditor
{
    /// <summary>
    /// The caret of a text editor: the run it stands in and its offset there, and whether it is
    /// shown in the current blink phase. Every move raises <see cref="CaretMoved"/> with the old
    /// and the new place.
    /// </summary>
    internal class CaretTracker
    {
        private readonly SvgTextEditor editor;
        private SvgTextLayout layout;
        private int offset;
        private bool visible;

        /// <summary>
        /// Set when the next move is the user's, so the caret shows at its new place at once.
        /// </summary>
        private bool userMove;

        /// <summary>
        /// Raised after the caret moved.
        /// </summary>
        public event DataChangedHandler CaretMoved;

        /// <summary>
        /// A caret of the editor, in no run yet.
        /// </summary>
        internal CaretTracker(SvgTextEditor editor)
        {
            this.editor = editor;
            this.visible = true;
        }

        /// <summary>
        /// The run the caret stands in, as it was set; it may have left the text since.
        /// </summary>
        internal SvgTextLayout Layout()
        {
            return layout;
        }

        /// <summary>
        /// The caret's offset in its run, as it was set.
        /// </summary>
        public int Offset()
        {
            return offset;
        }

        /// <summary>
        /// The run the caret ends on in the current text: its run while that is one of the text's
        /// runs, otherwise the first run (null when the text has none).
        /// </summary>
        internal SvgTextLayout EndLine()
        {
            if (editor.TextElement() == null)
            {
                return layout;
            }
            List<SvgTextLayout> lines = editor.TextElement().Lines();
            if (layout != null && lines.Contains(layout))
            {
                return layout;
            }
            return lines.Count > 0 ? lines[0] : null;
        }

        /// <summary>
        /// The caret's offset in <see cref="EndLine"/>, kept inside the run's text; 0 when the
        /// caret's own run has left the text.
        /// </summary>
        public int EndPosition()
        {
            SvgTextLayout line = EndLine();
            if (line == null)
            {
                return 0;
            }
            if (line != layout)
            {
                return 0;
            }
            return Math.Max(0, Math.Min(offset, line.Text.Length));
        }

        /// <summary>
        /// Moves the caret to the offset in the run. A move to where the caret already is raises
        /// no event.
        /// </summary>
        internal void MoveTo(SvgTextLayout layout, int offset)
        {
            SvgTextLayout oldLayout = this.layout;
            int oldOffset = this.offset;
            if (userMove)
            {
                // The caret the user moved is shown at once, whatever the blink phase.
                userMove = false;
                visible = true;
            }
            if (oldLayout == layout && oldOffset == offset)
            {
                return;
            }
            this.layout = layout;
            this.offset = offset;
            if (CaretMoved != null)
            {
                CaretMoved(this, new CaretUpdateEventArgs(oldLayout, oldOffset, layout, offset));
            }
        }

        /// <summary>
        /// Puts the caret at the offset in the run, kept inside the run's text: the move of a
        /// caret command.
        /// </summary>
        internal void SetCursor(SvgTextLayout layout, int offset)
        {
            if (layout != null)
            {
                offset = Math.Max(0, Math.Min(offset, layout.Text.Length));
            }
            MoveTo(layout, offset);
        }

        /// <summary>
        /// Marks the next move as made by the user, so the caret is shown at once where it goes.
        /// </summary>
        public void UserSetsCursor(bool value)
        {
            userMove = value;
        }

        /// <summary>
        /// Whether the caret is shown in the current blink phase.
        /// </summary>
        public bool IsVisible()
        {
            return visible;
        }

        /// <summary>
        /// Shows or hides the caret for the current blink phase.
        /// </summary>
        public void SetVisible(bool value)
        {
            visible = value;
        }
    }
}
