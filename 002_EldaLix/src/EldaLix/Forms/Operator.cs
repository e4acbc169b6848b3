using System;

namespace EldaLix.Forms
{
    /// <summary>
    /// The editing operation the canvas performs with the mouse. Every operator is one bit, so a
    /// set of operators (the mask of disabled operators) fits in one value; None is the empty set.
    /// </summary>
    [Flags]
    public enum Operator
    {
        /// <summary>
        /// No operator.
        /// </summary>
        None = 0,
        /// <summary>
        /// Viewing only: no tool is attached, so the mouse edits nothing.
        /// </summary>
        Browser = 1,
        /// <summary>
        /// Select, move, scale, rotate and skew elements.
        /// </summary>
        Transform = 1 << 1,
        /// <summary>
        /// Edit the nodes of an element.
        /// </summary>
        NodeEdit = 1 << 2,
        /// <summary>
        /// Draw a path.
        /// </summary>
        Path = 1 << 3,
        /// <summary>
        /// Draw a text element.
        /// </summary>
        Text = 1 << 4,
        /// <summary>
        /// Draw a text block.
        /// </summary>
        TextBlock = 1 << 5,
        /// <summary>
        /// Draw a polygon.
        /// </summary>
        Polygon = 1 << 6,
        /// <summary>
        /// Draw a polyline.
        /// </summary>
        Polyline = 1 << 7,
        /// <summary>
        /// Draw a rectangle.
        /// </summary>
        Rectangle = 1 << 8,
        /// <summary>
        /// Draw an ellipse.
        /// </summary>
        Ellipse = 1 << 9,
        /// <summary>
        /// Draw a line.
        /// </summary>
        Line = 1 << 10,
        /// <summary>
        /// Place an image.
        /// </summary>
        Image = 1 << 11,
        /// <summary>
        /// Draw a star.
        /// </summary>
        Star = 1 << 12,
        /// <summary>
        /// Draw the template shape.
        /// </summary>
        Shape = 1 << 13,
        /// <summary>
        /// Draw a pie.
        /// </summary>
        Pie = 1 << 14,
        /// <summary>
        /// Draw an arc.
        /// </summary>
        Arc = 1 << 15,
        /// <summary>
        /// Zoom in on a click.
        /// </summary>
        ZoomIn = 1 << 16,
        /// <summary>
        /// Zoom out on a click.
        /// </summary>
        ZoomOut = 1 << 17,
        /// <summary>
        /// Pan the view.
        /// </summary>
        Roam = 1 << 18,
        /// <summary>
        /// Draw a connection between elements.
        /// </summary>
        Connection = 1 << 19
    }
}
