using System;
using System.Windows.Forms;
using SvgTextEditing2;

namespace CollapseCommands
{
    /// <summary>
    /// A key command of the text block editing behavior. The Shift variant of a caret key runs
    /// the same command: the behavior then extends the selection to where the caret went, while
    /// without Shift a caret command drops the selection.
    /// </summary>
    internal abstract class EditorCommand
    {
        /// <summary>
        /// Runs the command on the behavior's text block.
        /// </summary>
        internal abstract void Execute(TextEditBehavior behavior);

        /// <summary>
        /// Whether the Shift key is held, so a caret move extends the selection.
        /// </summary>
        protected static bool IsShiftDown()
        {
            return (Control.ModifierKeys & Keys.Shift) == Keys.Shift;
        }

        /// <summary>
        /// Puts the caret at the index, kept inside the text; without Shift the selection is
        /// dropped there.
        /// </summary>
        protected static void MoveCaret(TextEditBehavior behavior, int index)
        {
            index = Math.Max(0, Math.Min(index, GetText(behavior).Length));
            behavior.GetCaret().SetCurrentValue(index);
            if (!IsShiftDown())
            {
                behavior.GetSelection().Set(index, 0);
            }
        }

        /// <summary>
        /// The text of the behavior's text block; empty without one.
        /// </summary>
        protected static string GetText(TextEditBehavior behavior)
        {
            return behavior.GetTextBlock() != null ? behavior.GetTextBlock().Label : string.Empty;
        }

        /// <summary>
        /// The caret index, kept inside the text.
        /// </summary>
        protected static int GetCaretIndex(TextEditBehavior behavior)
        {
            return Math.Max(0, Math.Min(behavior.GetCaret().GetCurrentValue(), GetText(behavior).Length));
        }
    }
}
