using System.Collections.Generic;
using ActionHandling;
using EldaLix.SVG.Text;
using Positioning;
using SvgTextEditing;

namespace TextEditor
{
    /// <summary>
    /// Delete: deletes the selected text, or the character after the caret, as one undo step. At
    /// the end of a run the first character of the next run goes when that run continues the
    /// line; when it begins a line of its own, the two lines are joined.
    /// </summary>
    internal class DeleteKeyCommand : ActionHandler
    {
        internal override void Handle(SvgTextEditor editor)
        {
            if (editor == null || editor.TextElement() == null)
            {
                return;
            }
            if (editor.Selection().IsEmpty())
            {
                SvgTextLayout line = editor.Caret().EndLine();
                if (line == null)
                {
                    return;
                }
                int position = editor.Caret().EndPosition();
                if (position < line.Text.Length)
                {
                    editor.Selection().SetRange(new NodePosition(line, position), new NodePosition(line, position + 1));
                }
                else
                {
                    // Empty runs that continue the line are passed over to the character after
                    // them.
                    List<SvgTextLayout> lines = editor.TextElement().Lines();
                    int index = lines.IndexOf(line);
                    while (index >= 0 && index + 1 < lines.Count && editor.Selection().IsEmpty())
                    {
                        SvgTextLayout next = lines[index + 1];
                        if (StartsLine(editor, next))
                        {
                            editor.Selection().SetRange(new NodePosition(line, position), new NodePosition(next, 0));
                        }
                        else if (next.Text.Length > 0)
                        {
                            editor.Selection().SetRange(new NodePosition(next, 0), new NodePosition(next, 1));
                        }
                        index++;
                    }
                    if (editor.Selection().IsEmpty())
                    {
                        return;
                    }
                }
            }
            editor.DeleteSelection();
            editor.PushUndoState();
        }

        /// <summary>
        /// Whether the run begins a line of its own: a span that sets its own position. The text
        /// element's own runs go on from the runs before them.
        /// </summary>
        private static bool StartsLine(SvgTextEditor editor, SvgTextLayout run)
        {
            return run.ContentElement is SVGTSpanElement && !editor.CanMergeRun(run);
        }
    }
}
