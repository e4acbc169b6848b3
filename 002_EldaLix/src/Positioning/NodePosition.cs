using SvgTextEditing;

namespace Positioning
{
    /// <summary>
    /// A place in a text: a run of the text and a character offset in it (0 before the first
    /// character, the run's length after the last). A position does not change; a new place is a
    /// new position.
    /// </summary>
    internal class NodePosition
    {
        private readonly SvgTextLayout node;
        private readonly int offset;

        /// <summary>
        /// The place at <paramref name="offset"/> in the run <paramref name="node"/>, which may be
        /// null for a place that is not set yet.
        /// </summary>
        internal NodePosition(SvgTextLayout node, int offset)
        {
            this.node = node;
            this.offset = offset;
        }

        /// <summary>
        /// The run.
        /// </summary>
        internal SvgTextLayout Node
        {
            get { return node; }
        }

        /// <summary>
        /// The character offset in the run.
        /// </summary>
        public int Offset
        {
            get { return offset; }
        }
    }
}
