using CollapseCommands;
using SvgTextEditing2;

/// <summary>
/// Tab in a text block: types a tab character at the caret, in place of the selection.
/// </summary>
internal class TabKeyCommand : EditorCommand
{
    internal override void Execute(TextEditBehavior behavior)
    {
        if (behavior.IsSelectionOnly())
        {
            behavior.InsertText(behavior.GetCaret().GetCurrentValue(), "\t");
        }
    }
}
