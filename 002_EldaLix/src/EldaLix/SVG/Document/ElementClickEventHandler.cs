using EldaLix.SVG.BasicShapes;

namespace EldaLix.SVG.Document
{
    /// <summary>
    /// Handles the canvas's ElementClick event: an element was clicked.
    /// </summary>
    /// <param name="sender">The canvas.</param>
    /// <param name="e">The clicked element and the click.</param>
    public delegate void ElementClickEventHandler(object sender, ElementClickEventArgs e);
}
