using System.Collections.Generic;
using ActionHandling;
using EldaLix.SVG.Text;
using Positioning;
using SvgTextEditing;

namespace TextEditor
{
    /// <summary>
    /// Backspace: deletes the selected text, or the character before the caret, as one undo step.
    /// At the start of a run that continues the line before it, the last character of that run
    /// goes; at the start of a run that begins a line of its own, the two lines are joined.
    /// </summary>
    internal class BackspaceKeyCommand : ActionHandler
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
                if (position > 0)
                {
                    editor.Selection().SetRange(new NodePosition(line, position - 1), new NodePosition(line, position));
                }
                else
                {
                    // Empty runs that continue the line are passed over to the character before
                    // them.
                    List<SvgTextLayout> lines = editor.TextElement().Lines();
                    int index = lines.IndexOf(line);
                    SvgTextLayout current = line;
                    while (index > 0 && editor.Selection().IsEmpty())
                    {
                        SvgTextLayout previous = lines[index - 1];
                        if (StartsLine(editor, current))
                        {
                            editor.Selection().SetRange(new NodePosition(previous, previous.Text.Length), new NodePosition(current, 0));
                        }
                        else if (previous.Text.Length > 0)
                        {
                            editor.Selection().SetRange(new NodePosition(previous, previous.Text.Length - 1), new NodePosition(previous, previous.Text.Length));
                        }
                        current = previous;
                        index--;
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
