using ActionHandling;
using Editor.Commands.FirstLine;

namespace TextEditor
{
    /// <summary>
    /// Shift+Home: moves the caret to the start of its run and selects from where the selection
    /// is held to the caret.
    /// </summary>
    internal class MiddleShiftCommand : ActionHandler
    {
        internal override void Handle(SvgTextEditor editor)
        {
            if (editor != null && editor.TextElement() != null)
            {
                editor.Selection().ExtendWith(new FirstLineCommand());
            }
        }
    }
}
