using CollapseCommands;

namespace ExpandCommands
{
    /// <summary>
    /// Up: moves the caret to the line above, keeping its column.
    /// </summary>
    internal class ExpandCommand : EditorCommand
    {
        internal override void Execute(SvgTextEditing2.TextEditBehavior behavior)
        {
            if (!behavior.IsSelectionOnly())
            {
                return;
            }
            behavior.MoveCaretLine(true);
            if (!IsShiftDown())
            {
                behavior.GetSelection().Set(behavior.GetCaret().GetCurrentValue(), 0);
            }
        }
    }
}
