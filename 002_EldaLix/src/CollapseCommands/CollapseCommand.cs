namespace CollapseCommands
{
    /// <summary>
    /// Down: moves the caret to the line below, keeping its column.
    /// </summary>
    internal class CollapseCommand : EditorCommand
    {
        internal override void Execute(SvgTextEditing2.TextEditBehavior behavior)
        {
            if (!behavior.IsSelectionOnly())
            {
                return;
            }
            behavior.MoveCaretLine(false);
            if (!IsShiftDown())
            {
                behavior.GetSelection().Set(behavior.GetCaret().GetCurrentValue(), 0);
            }
        }
    }
}
