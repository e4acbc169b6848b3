using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using EldaLix.SVG;
using EldaLix.SVG.Document;
using EldaLix.SVG.Paint;

namespace EldaLix.Forms
{
    public partial class VectorControl : ScrollableControl
    {
        /// <summary>
        /// Whether the rotation centre of the selection is shown and can be dragged; the store
        /// behind <see cref="ShowCenterPointGrap"/>.
        /// </summary>
        private bool showCenterPointGrap;

        /// <summary>
        /// Creates a control holding a new, empty document; load content into
        /// <see cref="Document"/>. It goes through the constructor that wraps a document, so the
        /// field setup and the licence check are the same as for every other constructor.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public VectorControl()
            : this(CreateEmptyDocument())
        {
        }

        /// <summary>
        /// Makes the empty document for the parameterless constructor. The bootstrap runs first,
        /// as at the start of every constructor, because the document's constructor already reads
        /// strings through Resources2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static SVGDocument CreateEmptyDocument()
        {
            Diagnostics2.Bootstrap.EnsureLoaded();
            return new SVGDocument();
        }

        /// <summary>
        /// Raises <see cref="PaintConnectablePoint"/> for one connection point the renderer is
        /// about to mark, and tells whether a handler drew it instead.
        /// </summary>
        /// <param name="graphics">The surface the point is drawn on.</param>
        /// <param name="element">The element the point belongs to.</param>
        /// <param name="point">The point, in control coordinates.</param>
        /// <param name="index">The index of the point among the element's connection points.</param>
        /// <returns>True when a handler drew the point, so the renderer draws no mark.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool PaintCustomConnectionPoint(Graphics graphics, SVGTransformableElement element, PointF point, int index)
        {
            PaintConnectablePointEventArgs args = new PaintConnectablePointEventArgs(graphics, element, point, index);
            this.OnPaintConnectablePoint(args);
            return args.Handled;
        }
    }
}
