namespace CollapseCommands
{
    /// <summary>
    /// Home: moves the caret to the start of its line, just after the line break before it.
    /// </summary>
    internal class HomeKeyCommand : EditorCommand
    {
        internal override void Execute(SvgTextEditing2.TextEditBehavior behavior)
        {
            if (!behavior.IsSelectionOnly())
            {
                return;
            }
            int caret = GetCaretIndex(behavior);
            int lineStart = caret > 0 ? GetText(behavior).LastIndexOf('\n', caret - 1) + 1 : 0;
            MoveCaret(behavior, lineStart);
        }
    }
}
