using CollapseCommands;
using SvgTextEditing2;

/// <summary>
/// Delete in a text block: deletes the selected text, or the character after the caret.
/// </summary>
internal class DeleteKeyCommand : EditorCommand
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
        if (caret < GetText(behavior).Length)
        {
            behavior.ApplyRangeStyle(caret, 1);
        }
    }
}
