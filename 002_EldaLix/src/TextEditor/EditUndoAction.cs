using Positioning;

namespace TextEditor
{
    /// <summary>
    /// Undoable change of the caret position of a text editor, recorded with each text edit.
    /// Undo puts the caret back where it was before the edit; Redo puts it where it was when the
    /// edit was undone.
    /// </summary>
    internal class EditUndoAction : SvgUndoRedo.EditBase
    {
        private readonly SvgTextEditor editor;

        /// <summary>
        /// The caret before the edit; Undo restores it.
        /// </summary>
        private readonly NodePosition originalPosition;

        /// <summary>
        /// The caret when Undo ran, so Redo only has a target after Undo has run once.
        /// </summary>
        private NodePosition newPosition;

        /// <summary>
        /// Records the caret at <paramref name="position"/> for the editor.
        /// </summary>
        internal EditUndoAction(SvgTextEditor editor, NodePosition position)
        {
            this.editor = editor;
            this.originalPosition = position;
        }

        public void Undo()
        {
            // Nothing happens once the editor is closed.
            if (editor != null && !editor.IsDisposed())
            {
                newPosition = new NodePosition(editor.Caret().Layout(), editor.Caret().Offset());
                MoveCaret(originalPosition);
            }
        }

        public void Redo()
        {
            if (editor != null && !editor.IsDisposed() && newPosition != null)
            {
                MoveCaret(newPosition);
            }
        }

        /// <summary>
        /// Puts the caret at the position, with nothing selected.
        /// </summary>
        private void MoveCaret(NodePosition position)
        {
            editor.Caret().MoveTo(position.Node, position.Offset);
            editor.Selection().SetRange(position, position);
        }
    }
}
