using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml.Serialization;
using ActionHandling;
using Positioning;
using TextEditor;

namespace Editor.Commands.Collapse
{
    /// <summary>
    /// Collapses the selection: at the caret when nothing is selected,
    /// otherwise at the position held by the selection.
    /// </summary>
    class CollapseSelectionCommand : ActionHandler
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void Handle(SvgTextEditor context)
        {
            // With an empty selection the split point comes from the caret's end line and end
            // position rather than from the selection.
            if (context.Selection().IsEmpty())
            {
                context.SplitRunAt(new NodePosition(context.Caret().EndLine(), context.Caret().EndPosition()));
            }
            else
            {
                // A non-empty selection splits at its start position, so the caret position is not
                // used.
                context.SplitRunAt(context.Selection().StartPosition());
            }
        }
    }
}
