namespace CollapseCommands
{
    /// <summary>
    /// Left: moves the caret one character back; without Shift, a selection collapses to its
    /// start instead.
    /// </summary>
    internal class LeftKeyCommand : EditorCommand
    {
        internal override void Execute(SvgTextEditing2.TextEditBehavior behavior)
        {
            if (!behavior.IsSelectionOnly())
            {
                return;
            }
            if (!IsShiftDown() && !behavior.GetSelection().IsEmpty())
            {
                MoveCaret(behavior, behavior.GetSelection().GetStart());
                return;
            }
            MoveCaret(behavior, GetCaretIndex(behavior) - 1);
        }
    }
}
