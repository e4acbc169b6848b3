namespace UICursors
{
    using System.Windows.Forms;

    /// <summary>
    /// The cursors the tools show. There are no cursor files, so each name maps to the ordinary
    /// system cursor that fits the use the tools make of it (noted on each member).
    /// </summary>
    internal static class CursorCatalog
    {
        /// <summary>Default pointer of the control when no tool sets another.</summary>
        internal static Cursor FallbackCursor
        {
            get { return Cursors.Default; }
        }

        /// <summary>Over a text element with the text tool.</summary>
        internal static Cursor TextCursor
        {
            get { return Cursors.IBeam; }
        }

        /// <summary>Top-right and bottom-left scale handles.</summary>
        internal static Cursor SizeNESWCursor
        {
            get { return Cursors.SizeNESW; }
        }

        /// <summary>Top-middle and bottom-middle scale handles; horizontal connector segments.</summary>
        internal static Cursor SizeNSCursor
        {
            get { return Cursors.SizeNS; }
        }

        /// <summary>Top-left and bottom-right scale handles.</summary>
        internal static Cursor SizeNWSECursor
        {
            get { return Cursors.SizeNWSE; }
        }

        /// <summary>Middle-left and middle-right scale handles; vertical connector segments.</summary>
        internal static Cursor SizeWECursor
        {
            get { return Cursors.SizeWE; }
        }

        /// <summary>Path tool over the first node: a click closes the subpath.</summary>
        internal static Cursor CloseSubpathCursor
        {
            get { return Cursors.Hand; }
        }

        /// <summary>Path tool converting the node under the pointer (Alt held or convert mode).</summary>
        internal static Cursor CustomCursor02
        {
            get { return Cursors.Hand; }
        }

        /// <summary>Path tool in convert mode with no node under the pointer.</summary>
        internal static Cursor CustomCursor03
        {
            get { return Cursors.Arrow; }
        }

        /// <summary>Shape drawing tools.</summary>
        internal static Cursor CustomCursor04
        {
            get { return Cursors.Cross; }
        }

        /// <summary>Select and transform tool; connection tool.</summary>
        internal static Cursor CustomCursor05
        {
            get { return Cursors.Arrow; }
        }

        /// <summary>Node and point selection in the path, node and point tools.</summary>
        internal static Cursor CustomCursor06
        {
            get { return Cursors.Arrow; }
        }

        /// <summary>Zoom-in tool.</summary>
        internal static Cursor CustomCursor07
        {
            get { return Cursors.Cross; }
        }

        /// <summary>Zoom-out tool.</summary>
        internal static Cursor CustomCursor08
        {
            get { return Cursors.Cross; }
        }

        /// <summary>Panning: roam tool, thumbnail navigator and print preview.</summary>
        internal static Cursor CustomCursor10
        {
            get { return Cursors.Hand; }
        }

        /// <summary>Path tool inserting a node.</summary>
        internal static Cursor CustomCursor11
        {
            get { return Cursors.Cross; }
        }

        /// <summary>Path tool deleting a node.</summary>
        internal static Cursor CustomCursor12
        {
            get { return Cursors.Cross; }
        }

        /// <summary>Path tool drawing.</summary>
        internal static Cursor CustomCursor13
        {
            get { return Cursors.Cross; }
        }

        /// <summary>Path tool dragging a selection marquee.</summary>
        internal static Cursor CustomCursor16
        {
            get { return Cursors.Cross; }
        }

        /// <summary>Moving the selection or a dragged node.</summary>
        internal static Cursor CustomCursor18
        {
            get { return Cursors.SizeAll; }
        }

        /// <summary>Transform tool over an element that a click selects.</summary>
        internal static Cursor CustomCursor19
        {
            get { return Cursors.Hand; }
        }

        /// <summary>Horizontal skew handles (top and bottom).</summary>
        internal static Cursor CustomCursor23
        {
            get { return Cursors.SizeWE; }
        }

        /// <summary>Vertical skew handles (left and right).</summary>
        internal static Cursor CustomCursor24
        {
            get { return Cursors.SizeNS; }
        }

        /// <summary>Rotate handle.</summary>
        internal static Cursor CustomCursor25
        {
            get { return Cursors.Cross; }
        }

        /// <summary>Centre point of rotation.</summary>
        internal static Cursor CustomCursor26
        {
            get { return Cursors.Cross; }
        }

        /// <summary>Over a node, point, handle or text that can be picked up.</summary>
        internal static Cursor CustomCursor27
        {
            get { return Cursors.Hand; }
        }

        /// <summary>Point tool inserting a point.</summary>
        internal static Cursor CustomCursor35
        {
            get { return Cursors.Cross; }
        }

        /// <summary>Point tool removing a point.</summary>
        internal static Cursor CustomCursor36
        {
            get { return Cursors.Cross; }
        }

        /// <summary>Dragging or bending a segment; moving in the node tool.</summary>
        internal static Cursor CustomCursor37
        {
            get { return Cursors.SizeAll; }
        }

        /// <summary>Path tool moving an end node.</summary>
        internal static Cursor CustomCursor38
        {
            get { return Cursors.SizeAll; }
        }

        /// <summary>Polygon and polyline tools creating points.</summary>
        internal static Cursor CustomCursor39
        {
            get { return Cursors.Cross; }
        }

        /// <summary>Over a vertical guide, which drags sideways.</summary>
        internal static Cursor CustomCursor40
        {
            get { return Cursors.VSplit; }
        }

        /// <summary>Over a horizontal guide, which drags up and down.</summary>
        internal static Cursor CustomCursor41
        {
            get { return Cursors.HSplit; }
        }

        /// <summary>Text block editing.</summary>
        internal static Cursor CustomCursor42
        {
            get { return Cursors.IBeam; }
        }
    }
}
