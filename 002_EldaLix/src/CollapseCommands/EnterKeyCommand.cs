namespace CollapseCommands
{
    /// <summary>
    /// Enter: breaks the line at the caret, in place of the selection.
    /// </summary>
    internal class EnterKeyCommand : EditorCommand
    {
        internal override void Execute(SvgTextEditing2.TextEditBehavior behavior)
        {
            if (behavior.IsSelectionOnly())
            {
                behavior.InsertText(behavior.GetCaret().GetCurrentValue(), "\n");
            }
        }
    }
}
