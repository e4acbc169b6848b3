using System;
using System.Drawing;

namespace EldaLix.SVG.Paint
{
    /// <summary>
    /// Arguments of the control's PaintConnectablePoint event, raised for each connection point
    /// the control is about to mark. A handler that draws the point itself sets
    /// <see cref="Handled"/>, and the control then draws no mark of its own.
    /// </summary>
    public class PaintConnectablePointEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments for one connection point.
        /// </summary>
        /// <param name="graphics">The surface the point is drawn on.</param>
        /// <param name="element">The element the point belongs to.</param>
        /// <param name="point">The point, in control coordinates.</param>
        /// <param name="index">The index of the point among the element's connection
        /// points.</param>
        public PaintConnectablePointEventArgs(Graphics graphics, SVGTransformableElement element, PointF point, int index)
        {
            this.Graphics = graphics;
            this.Element = element;
            this.Point = point;
            this.Index = index;
        }

        /// <summary>
        /// The surface the point is drawn on.
        /// </summary>
        public Graphics Graphics { get; private set; }

        /// <summary>
        /// The element the point belongs to.
        /// </summary>
        public SVGTransformableElement Element { get; private set; }

        /// <summary>
        /// The point, in control coordinates.
        /// </summary>
        public PointF Point { get; private set; }

        /// <summary>
        /// The index of the point among the element's connection points.
        /// </summary>
        public int Index { get; private set; }

        /// <summary>
        /// Set by a handler that has drawn the point, so the control draws no mark.
        /// </summary>
        public bool Handled { get; set; }
    }
}
