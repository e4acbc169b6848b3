using ActionHandling;

namespace TextEditor
{
    /// <summary>
    /// Clear: deletes the selected text, as one undo step.
    /// </summary>
    internal class ClearKeyCommand : ActionHandler
    {
        internal override void Handle(SvgTextEditor editor)
        {
            if (editor != null && editor.TextElement() != null && !editor.Selection().IsEmpty())
            {
                editor.DeleteSelection();
                editor.PushUndoState();
            }
        }
    }
}
