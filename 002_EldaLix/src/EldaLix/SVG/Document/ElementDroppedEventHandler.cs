using EldaLix.Forms;

namespace EldaLix.SVG.Document
{
    /// <summary>
    /// Handles the canvas's ElementDropped event: an element was dropped onto the canvas.
    /// </summary>
    /// <param name="sender">The canvas.</param>
    /// <param name="e">The dropped element.</param>
    public delegate void ElementDroppedEventHandler(object sender, ElementDroppedEventArgs e);
}
