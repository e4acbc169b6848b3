/*
 * Sends the caret to offset 0 of the line that GetMergeStart returns for the caret's current line.
 * It does nothing when there is no context, no text element, or the element has no lines.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml.Serialization;
using ActionHandling;
using SvgTextEditing;
using TextEditor;

namespace Editor.Commands.FirstLine
{
    /// <summary>
    /// Places the caret at the start of the run that the caret's line belongs to.
    /// </summary>
    class FirstLineCommand : ActionHandler
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Handle(SvgTextEditor context)
        {
            if (context != null && context.TextElement() != null)
            {
                List<SvgTextLayout> lines = context.TextElement().Lines();
                // The lines list is used only for this emptiness check.
                if (lines.Count > 0)
                {
                    SvgTextLayout line = context.Caret().EndLine();
                    line = context.GetMergeStart(line);
                    context.Caret().SetCursor(line, 0);
                }
            }
        }
    }
}
