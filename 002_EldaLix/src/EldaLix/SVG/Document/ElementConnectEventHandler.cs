using EldaLix.SVG.BasicShapes;

namespace EldaLix.SVG.Document
{
    /// <summary>
    /// Handles the canvas's ElementConnecting event: a connector is about to attach to an
    /// element.
    /// </summary>
    /// <param name="sender">The canvas.</param>
    /// <param name="e">The element, the point and the connector end.</param>
    /// <returns>False to refuse the connection.</returns>
    public delegate bool ElementConnectEventHandler(object sender, ElementConnectEventArgs e);
}
