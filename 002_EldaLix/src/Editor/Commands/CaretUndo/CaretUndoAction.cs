/*
 * Records a caret position of a text edit behavior so that it can be restored and then reapplied.
 * The constructor stores the position that Undo writes back. Undo first captures the caret's
 * current value, and Redo later writes that value back, so Redo depends on an earlier Undo. Both
 * steps do nothing when the behavior is null or inactive.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml.Serialization;
using SvgTextEditing2;

namespace Editor.Commands.CaretUndo
{
    /// <summary>
    /// Undoable change of the caret position of a text edit behavior.
    /// </summary>
    class CaretUndoAction : SvgUndoRedo.EditBase
    {
        private TextEditBehavior edit_behavior;
        private int original_cursor_position;
        private int new_cursor_position;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CaretUndoAction(TextEditBehavior behavior, int position)
        {
            edit_behavior = behavior;
            original_cursor_position = position;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Undo()
        {
            if (edit_behavior != null && !edit_behavior.IsInactive())
            {
                // The current value is captured before it is overwritten, because this is the only
                // place where Redo's target is set.
                new_cursor_position = edit_behavior.GetCaret().GetCurrentValue();
                edit_behavior.GetCaret().SetCurrentValue(original_cursor_position);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Redo()
        {
            if (edit_behavior != null && !edit_behavior.IsInactive())
            {
                edit_behavior.GetCaret().SetCurrentValue(new_cursor_position);
            }
        }
    }
}
