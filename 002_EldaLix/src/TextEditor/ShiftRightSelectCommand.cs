using ActionHandling;
using Editor.Commands.NextCharacter;

namespace TextEditor
{
    /// <summary>
    /// Shift+Right: moves the caret one character on and selects from where the selection is
    /// held to the caret.
    /// </summary>
    internal class ShiftRightSelectCommand : ActionHandler
    {
        internal override void Handle(SvgTextEditor editor)
        {
            if (editor != null && editor.TextElement() != null)
            {
                editor.Selection().ExtendWith(new NextCharacterCommand());
            }
        }
    }
}
