using System.Windows.Forms;

namespace Editing.Undo {
    /// <summary>
    /// One reversible replacement of a text range in a layout; both directions do nothing without a
    /// layout.
    /// </summary>
    class PendingEdit : SvgUndoRedo.EditBase {
        SvgTextEditing.SvgTextLayout layout;
        int start;
        int length;
        string oldText;
        string newText;

        public PendingEdit(SvgTextEditing.SvgTextLayout layout, int start, int length, string oldText, string newText) {
            this.oldText = string.Empty;
            this.newText = string.Empty;
            this.start = start;
            this.length = length;
            this.layout = layout;
            this.oldText = oldText;
            this.newText = newText;
        }

        public void Redo() {
            if (this.layout != null) {
                this.layout.ReplaceText(start, length, this.newText);
            }
        }

        /// <summary>
        /// After Redo the inserted text occupies newText.Length characters from start, so that span
        /// is swapped back. Example: replacing 3 characters with "ab" is undone by replacing 2
        /// characters at start.
        /// </summary>
        public void Undo() {
            if (this.layout != null) {
                this.layout.ReplaceText(start, this.newText.Length, this.oldText);
            }
        }
    }
}
