using System.Collections.Generic;
using ActionHandling;
using Positioning;
using SvgTextEditing;

namespace TextEditor
{
    /// <summary>
    /// Ctrl+A: selects the whole text and puts the caret at its end.
    /// </summary>
    internal class SelectAllCommand : ActionHandler
    {
        internal override void Handle(SvgTextEditor editor)
        {
            if (editor == null || editor.TextElement() == null)
            {
                return;
            }
            List<SvgTextLayout> lines = editor.TextElement().Lines();
            if (lines.Count == 0)
            {
                return;
            }
            SvgTextLayout last = lines[lines.Count - 1];
            NodePosition end = new NodePosition(last, last.Text.Length);
            editor.Selection().SetRange(new NodePosition(lines[0], 0), end);
            editor.Caret().MoveTo(end.Node, end.Offset);
        }
    }
}
