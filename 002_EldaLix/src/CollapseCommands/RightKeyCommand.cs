namespace CollapseCommands
{
    /// <summary>
    /// Right: moves the caret one character on; without Shift, a selection collapses to its end
    /// instead.
    /// </summary>
    internal class RightKeyCommand : EditorCommand
    {
        internal override void Execute(SvgTextEditing2.TextEditBehavior behavior)
        {
            if (!behavior.IsSelectionOnly())
            {
                return;
            }
            if (!IsShiftDown() && !behavior.GetSelection().IsEmpty())
            {
                MoveCaret(behavior, behavior.GetSelection().GetStart() + behavior.GetSelection().GetLength());
                return;
            }
            MoveCaret(behavior, GetCaretIndex(behavior) + 1);
        }
    }
}
