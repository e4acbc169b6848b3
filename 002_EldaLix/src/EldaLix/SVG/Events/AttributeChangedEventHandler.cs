namespace EldaLix.SVG.Events
{
    /// <summary>
    /// Handles the document's ElementChanged event: an attribute of an element was set, changed
    /// or removed.
    /// </summary>
    /// <param name="sender">The document.</param>
    /// <param name="e">The element and the name of the attribute.</param>
    public delegate void AttributeChangedEventHandler(object sender, AttributeChangedEventArgs e);
}
