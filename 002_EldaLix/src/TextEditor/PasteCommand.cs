using ActionHandling;

namespace TextEditor
{
    /// <summary>
    /// Ctrl+V: inserts the text on the clipboard at the caret, in place of the selection.
    /// </summary>
    internal class PasteCommand : ActionHandler
    {
        internal override void Handle(SvgTextEditor editor)
        {
            if (editor != null && editor.TextElement() != null)
            {
                editor.PasteText();
            }
        }
    }
}
