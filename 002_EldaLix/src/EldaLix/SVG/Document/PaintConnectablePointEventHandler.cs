using EldaLix.SVG.Paint;

namespace EldaLix.SVG.Document
{
    /// <summary>
    /// Handles the canvas's PaintConnectablePoint event: a connection point of an element is
    /// about to be drawn.
    /// </summary>
    /// <param name="sender">The canvas.</param>
    /// <param name="e">The point and the graphics to draw it on.</param>
    public delegate void PaintConnectablePointEventHandler(object sender, PaintConnectablePointEventArgs e);
}
