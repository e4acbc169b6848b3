using ActionHandling;

namespace TextEditor
{
    /// <summary>
    /// Ctrl+X: puts the selected text on the clipboard and deletes it, as one undo step.
    /// </summary>
    internal class CutCommand : ActionHandler
    {
        internal override void Handle(SvgTextEditor editor)
        {
            if (editor != null && editor.TextElement() != null && !editor.Selection().IsEmpty())
            {
                editor.CopySelection();
                editor.DeleteSelection();
                editor.PushUndoState();
            }
        }
    }
}
