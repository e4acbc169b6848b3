using ActionHandling;

namespace TextEditor
{
    /// <summary>
    /// Tab: types a tab character at the caret, in place of the selection.
    /// </summary>
    internal class TabKeyCommand : ActionHandler
    {
        internal override void Handle(SvgTextEditor editor)
        {
            if (editor != null && editor.TextElement() != null)
            {
                editor.InsertText("\t");
            }
        }
    }
}
