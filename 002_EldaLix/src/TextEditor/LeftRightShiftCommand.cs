using ActionHandling;
using Editor.Commands.LineEnd;

namespace TextEditor
{
    /// <summary>
    /// Shift+End: moves the caret to the end of its run and selects from where the selection is
    /// held to the caret.
    /// </summary>
    internal class LeftRightShiftCommand : ActionHandler
    {
        internal override void Handle(SvgTextEditor editor)
        {
            if (editor != null && editor.TextElement() != null)
            {
                editor.Selection().ExtendWith(new LineEndCommand());
            }
        }
    }
}
