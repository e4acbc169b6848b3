using System;
using System.Drawing;

namespace Rendering
{
    /// <summary>
    /// How a canvas wants a document drawn: in outline or in full, with or without shadows, and
    /// whether connection points are collected and marked. A render context reads its display
    /// settings from the options it is given; a canvas hands its own to every context that draws
    /// into its back buffer.
    /// </summary>
    internal class DisplayOptions
    {
        /// <summary>
        /// Creates the options of a plain drawing: full colour, shadows shown, connection points
        /// collected but not marked, black one-pixel outlines and six-pixel blue marks.
        /// </summary>
        internal DisplayOptions()
        {
            ShowShadows = true;
            ShowConnectionPoints = true;
            OutlinePen = new Pen(Color.Black, 1f);
            ConnectionMarkPen = new Pen(Color.Blue, 1f);
            ConnectionMarkSize = 6;
        }

        /// <summary>
        /// Whether shapes are drawn as bare outlines with <see cref="OutlinePen"/> instead of
        /// their fill and stroke.
        /// </summary>
        internal bool OutlineMode { get; set; }

        /// <summary>
        /// Whether shadows are drawn under the elements that have one.
        /// </summary>
        internal bool ShowShadows { get; set; }

        /// <summary>
        /// Whether the connection points of connectable elements are collected into the
        /// context's connectable elements (and marked when <see cref="DrawConnectionMarks"/> is
        /// set).
        /// </summary>
        internal bool ShowConnectionPoints { get; set; }

        /// <summary>
        /// Whether each connection point is marked with a cross.
        /// </summary>
        internal bool DrawConnectionMarks { get; set; }

        /// <summary>
        /// The pen of the outlines drawn in outline mode.
        /// </summary>
        internal Pen OutlinePen { get; set; }

        /// <summary>
        /// The pen of the connection point crosses.
        /// </summary>
        internal Pen ConnectionMarkPen { get; set; }

        /// <summary>
        /// The size of a connection point cross in pixels.
        /// </summary>
        internal int ConnectionMarkSize { get; set; }

        /// <summary>
        /// Draws one connection point in place of the cross, given the surface, the element, the
        /// point in device coordinates and the point's index; returns true when it drew the
        /// point. Null when nobody draws points.
        /// </summary>
        internal Func<Graphics, EldaLix.SVG.SVGTransformableElement, PointF, int, bool> ConnectionPointPainter { get; set; }
    }
}
