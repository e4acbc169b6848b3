using System;
using SvgTextEditing2;

namespace EldaLix.SVG.Text
{
    /// <summary>
    /// Records the removal of a range of a text block's text, so it can be undone and redone.
    /// The removed characters are captured when the record is made, before the text is removed.
    /// </summary>
    internal class ApplyStyleAction : SvgUndoRedo.EditBase
    {
        private readonly TextEditBehavior behavior;
        private readonly SVGTransformableElement element;
        private readonly int position;
        private readonly int length;
        private readonly string removedText;

        /// <summary>
        /// Records the removal of <paramref name="length"/> characters at
        /// <paramref name="position"/> from the text block the behavior edits.
        /// </summary>
        public ApplyStyleAction(TextEditBehavior behavior, int position, int length)
        {
            this.behavior = behavior;
            this.element = behavior.GetTextBlock();
            string text = element != null ? element.Label : string.Empty;
            // The removal starts inside the text and takes at most the characters that are there.
            int start = Math.Max(0, Math.Min(position, text.Length));
            this.position = start;
            this.length = Math.Max(0, Math.Min(length, text.Length - start));
            this.removedText = text.Substring(start, this.length);
        }

        /// <summary>
        /// Puts the removed characters back at their place, through the editing behavior while
        /// it still edits the same text block, otherwise straight through the renderer.
        /// </summary>
        public void Undo()
        {
            if (removedText.Length == 0)
            {
                return;
            }
            if (IsEditing())
            {
                behavior.InsertText(position, removedText);
            }
            else if (element != null && element.ParentNode != null)
            {
                element.SVGRenderer.InsertText(position, removedText);
            }
        }

        /// <summary>
        /// Removes the characters again.
        /// </summary>
        public void Redo()
        {
            if (length == 0)
            {
                return;
            }
            if (IsEditing())
            {
                behavior.ApplyRangeStyle(position, length);
            }
            else if (element != null && element.ParentNode != null)
            {
                element.SVGRenderer.RemoveText(position, length);
            }
        }

        private bool IsEditing()
        {
            return behavior != null && !behavior.IsInactive() && behavior.GetTextBlock() == element;
        }
    }
}
