using CollapseCommands;
using SvgTextEditing2;

/// <summary>
/// Backspace in a text block: deletes the selected text, or the character before the caret.
/// </summary>
internal class BackspaceKeyCommand : EditorCommand
{
    internal override void Execute(TextEditBehavior behavior)
    {
        if (!behavior.IsSelectionOnly())
        {
            return;
        }
        if (!behavior.GetSelection().IsEmpty())
        {
            behavior.CutSelection();
            return;
        }
        int caret = GetCaretIndex(behavior);
        if (caret > 0)
        {
            behavior.ApplyRangeStyle(caret - 1, 1);
        }
    }
}
