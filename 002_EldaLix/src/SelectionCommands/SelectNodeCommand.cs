using CollapseCommands;

namespace SelectionCommands
{
    /// <summary>
    /// End: moves the caret to the end of its line, just before the line break after it.
    /// </summary>
    internal class SelectNodeCommand : EditorCommand
    {
        internal override void Execute(SvgTextEditing2.TextEditBehavior behavior)
        {
            if (!behavior.IsSelectionOnly())
            {
                return;
            }
            string text = GetText(behavior);
            int lineEnd = text.IndexOf('\n', GetCaretIndex(behavior));
            MoveCaret(behavior, lineEnd < 0 ? text.Length : lineEnd);
        }
    }
}
