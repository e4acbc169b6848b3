namespace EldaLix.SVG.Events
{
    /// <summary>
    /// Handles the document's ConnectionChanged event: a connector end was attached to or
    /// detached from an element.
    /// </summary>
    /// <param name="sender">The document.</param>
    /// <param name="e">The connector, the old and new element and the end.</param>
    public delegate void ConnectionChangedEventHandler(object sender, ConnectionChangedEventArgs e);
}
