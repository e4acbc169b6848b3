using ActionHandling;

namespace TextEditor
{
    /// <summary>
    /// Ctrl+C: puts the selected text on the clipboard.
    /// </summary>
    internal class CopyCommand : ActionHandler
    {
        internal override void Handle(SvgTextEditor editor)
        {
            if (editor != null && editor.TextElement() != null && !editor.Selection().IsEmpty())
            {
                editor.CopySelection();
            }
        }
    }
}
