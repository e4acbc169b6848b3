/*
 * Advances the caret by one character and collapses the selection onto the new spot. The
 * incremented offset is compared with the current line's length. Past the end, the caret moves to
 * the start of the next line. Exactly at the end, it moves there only if CanMergeRun accepts that
 * line; otherwise it stays. The result is clamped, then written to the caret and to an empty
 * selection range.
 */
using System;
using System.Collections.Generic;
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
    /// <summary>
    /// Moves the caret one character forward, crossing into the next line when needed.
    /// The resulting position is clamped to the line's text.
    /// </summary>
    class NextCharacterCommand : ActionHandler
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Handle(SvgTextEditor context)
        {
            if (context != null)
            {
                SvgTextLayout line = context.Caret().EndLine();
                List<SvgTextLayout> lines = context.TextElement().Lines();
                if (line != null)
                {
                    int position = context.Caret().EndPosition();
                    position++;
                    // For example, on "abc" with the caret at 3, the position becomes 4, which is
                    // greater than 3, so the caret goes to offset 0 of the next line; on the last
                    // line it stays where it is.
                    if (position > line.Text.Length)
                    {
                        int line_index = lines.IndexOf(line);
                        if (line_index + 1 < lines.Count)
                        {
                            line = lines[line_index + 1];
                            position = 0;
                        }
                    }
                    else if (position == line.Text.Length)
                    {
                        // With the caret at 2 on "abc", the position becomes 3, the line end; it
                        // jumps to the next line's start only when that line can merge, so offset
                        // 3 here is skipped.
                        int line_index = lines.IndexOf(line);
                        // Crosses into the next line.
                        if (line_index + 1 < lines.Count)
                        {
                            SvgTextLayout next_line = lines[line_index + 1];
                            if (context.CanMergeRun(next_line))
                            {
                                line = next_line;
                                position = 0;
                            }
                        }
                    }
                    // This keeps the offset within 0..Text.Length, which matters on the last line,
                    // where Text.Length + 1 is left unchanged.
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
