using ActionHandling;
using Positioning;

namespace TextEditor
{
    /// <summary>
    /// Escape: drops the selection; the caret stays where it is.
    /// </summary>
    internal class EscapeKeyCommand : ActionHandler
    {
        internal override void Handle(SvgTextEditor editor)
        {
            if (editor == null || editor.TextElement() == null)
            {
                return;
            }
            NodePosition caret = new NodePosition(editor.Caret().EndLine(), editor.Caret().EndPosition());
            editor.Selection().SetRange(caret, caret);
        }
    }
}
