/*
 * Sends the caret to the end of the line that GetMergeEnd returns for the caret's current line, at
 * an offset equal to that line's text length. It does nothing when there is no context, no text
 * element, or no lines.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml.Serialization;
using ActionHandling;
using SvgTextEditing;
using TextEditor;

namespace Editor.Commands.LineEnd
{
    /// <summary>
    /// Places the caret at the end of the run that the caret's line belongs to.
    /// </summary>
    class LineEndCommand : ActionHandler
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Handle(SvgTextEditor context)
        {
            if (context != null && context.TextElement() != null)
            {
                List<SvgTextLayout> lines = context.TextElement().Lines();
                if (lines.Count > 0)
                {
                    SvgTextLayout line = context.Caret().EndLine();
                    line = context.GetMergeEnd(line);
                    // Text.Length is just past the last character, so for text "abc" the caret
                    // goes to offset 3.
                    context.Caret().SetCursor(line, line.Text.Length);
                }
            }
        }
    }
}
