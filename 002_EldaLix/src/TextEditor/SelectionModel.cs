using System.Collections.Generic;
using ActionHandling;
using Positioning;
using StatusEvents;
using SvgTextEditing;

namespace TextEditor
{
    /// <summary>
    /// The selected range of the text a text editor works on. A range is set from an anchor to
    /// the place the caret went, in either order; the selection keeps it start before end in the
    /// order of the text's runs, as the same position objects. Every change raises
    /// <see cref="SelectionChanged"/> with the old and the new range.
    /// </summary>
    internal class SelectionModel
    {
        private readonly SvgTextEditor editor;
        private NodePosition start;
        private NodePosition end;

        /// <summary>
        /// Raised after the range changed.
        /// </summary>
        public event StatusChangedHandler SelectionChanged;

        /// <summary>
        /// An empty selection of the editor, at no place yet.
        /// </summary>
        internal SelectionModel(SvgTextEditor editor)
        {
            this.editor = editor;
            start = new NodePosition(null, 0);
            end = start;
        }

        /// <summary>
        /// The first place of the range.
        /// </summary>
        public NodePosition Start()
        {
            return start;
        }

        /// <summary>
        /// The last place of the range.
        /// </summary>
        public NodePosition End()
        {
            return end;
        }

        /// <summary>
        /// Where an edit that replaces the selection begins: a copy of its first place.
        /// </summary>
        public NodePosition StartPosition()
        {
            return new NodePosition(start.Node, start.Offset);
        }

        /// <summary>
        /// Whether nothing is selected: both ends stand at the same place, or no place is set.
        /// </summary>
        public bool IsEmpty()
        {
            return start.Node == null || end.Node == null || (start.Node == end.Node && start.Offset == end.Offset);
        }

        /// <summary>
        /// Selects the text between two places, given in either order. The same range again
        /// changes nothing and raises no event.
        /// </summary>
        public void SetRange(NodePosition anchor, NodePosition active)
        {
            NodePosition newStart = anchor;
            NodePosition newEnd = active;
            if (Compare(anchor, active) > 0)
            {
                newStart = active;
                newEnd = anchor;
            }
            if (newStart == start && newEnd == end)
            {
                return;
            }
            NodePosition oldStart = start;
            NodePosition oldEnd = end;
            start = newStart;
            end = newEnd;
            if (SelectionChanged != null)
            {
                SelectionChanged(this, new SelectionChangedEventArgs(oldStart, oldEnd, newStart, newEnd));
            }
        }

        /// <summary>
        /// Moves the caret with a caret command and selects from the place the selection is held
        /// at to where the caret went: the Shift variants of the caret keys. The selection is held
        /// at its end the caret does not stand at, or at the caret when nothing is selected.
        /// </summary>
        internal void ExtendWith(ActionHandler move)
        {
            NodePosition caret = new NodePosition(editor.Caret().EndLine(), editor.Caret().EndPosition());
            if (caret.Node == null)
            {
                return;
            }
            NodePosition anchor = caret;
            if (!IsEmpty())
            {
                anchor = IsAt(start, caret) ? end : start;
            }
            move.Handle(editor);
            SetRange(anchor, new NodePosition(editor.Caret().Layout(), editor.Caret().Offset()));
        }

        /// <summary>
        /// Whether two positions stand at the same place.
        /// </summary>
        private static bool IsAt(NodePosition first, NodePosition second)
        {
            return first.Node == second.Node && first.Offset == second.Offset;
        }

        /// <summary>
        /// Orders two places by the index of their runs in the text, then by offset.
        /// </summary>
        private int Compare(NodePosition first, NodePosition second)
        {
            if (first.Node != second.Node && editor.TextElement() != null)
            {
                List<SvgTextLayout> runs = editor.TextElement().GetLayouts();
                return runs.IndexOf(first.Node).CompareTo(runs.IndexOf(second.Node));
            }
            return first.Offset.CompareTo(second.Offset);
        }
    }
}
