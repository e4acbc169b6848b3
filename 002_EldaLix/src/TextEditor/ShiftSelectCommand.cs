using ActionHandling;
using Editor.Commands.PreviousCharacter;

namespace TextEditor
{
    /// <summary>
    /// Shift+Left: moves the caret one character back and selects from where the selection is
    /// held to the caret.
    /// </summary>
    internal class ShiftSelectCommand : ActionHandler
    {
        internal override void Handle(SvgTextEditor editor)
        {
            if (editor != null && editor.TextElement() != null)
            {
                editor.Selection().ExtendWith(new PreviousCharacterCommand());
            }
        }
    }
}
