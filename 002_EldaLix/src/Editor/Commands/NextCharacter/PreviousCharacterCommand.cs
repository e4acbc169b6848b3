/*
 * Moves the caret back by one character and collapses the selection onto the result. A decremented
 * offset below 0 moves the caret to the end of the previous line. An offset of exactly 0 does so
 * only if CanMergeRun accepts the previous line, so moving left from offset 1 then lands on that
 * line's end rather than at 0. The offset is then clamped and written both to the caret and to an
 * empty selection.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml.Serialization;
using ActionHandling;
using Positioning;
using SvgTextEditing;
using TextEditor;

namespace Editor.Commands.NextCharacter
{
}

namespace Editor.Commands.PreviousCharacter
{
}

namespace Editor.Commands.PreviousCharacter
{
    /// <summary>
    /// Moves the caret one character back, crossing into the previous line when needed.
    /// The resulting position is clamped to the line's text.
    /// </summary>
    class PreviousCharacterCommand : ActionHandler
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Handle(SvgTextEditor context)
        {
            if (context != null)
            {
                SvgTextLayout line = context.Caret().EndLine();
                if (line != null)
                {
                    int position = context.Caret().EndPosition();
                    position--;
                    // For example, with the caret at 0 the position becomes -1; if the previous
                    // line's text is "ab", the caret moves to offset 2, and on the first line it
                    // stays where it is.
                    if (position < 0)
                    {
                        int line_index = context.TextElement().Lines().IndexOf(line);
                        if (line_index - 1 >= 0)
                        {
                            line = context.TextElement().Lines()[line_index - 1];
                            position = line.Text.Length;
                        }
                    }
                    else if (position == 0)
                    {
                        // With the caret at 1 the position becomes 0; when the previous line can
                        // merge, the caret goes to that line's end instead of stopping at offset 0
                        // here.
                        int line_index = context.TextElement().Lines().IndexOf(line);
                        // Crosses back into the previous line.
                        if (line_index - 1 >= 0)
                        {
                            SvgTextLayout previous_line = context.TextElement().Lines()[line_index - 1];
                            if (context.CanMergeRun(previous_line))
                            {
                                line = previous_line;
                                position = line.Text.Length;
                            }
                        }
                    }
                    // This keeps the offset within 0..Text.Length, which matters on the first
                    // line, where -1 is left unchanged and becomes 0.
                    position = Math.Max(0, Math.Min(position, line.Text.Length));
                    context.Caret().UserSetsCursor(true);
                    context.Caret().SetCursor(line, position);
                    NodePosition cursor_position = new NodePosition(line, position);
                    context.Selection().SetRange(cursor_position, cursor_position);
                }
            }
        }
    }
}
