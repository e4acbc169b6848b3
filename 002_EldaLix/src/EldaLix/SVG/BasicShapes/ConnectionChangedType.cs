namespace EldaLix.SVG.BasicShapes
{
    /// <summary>
    /// Which end of a connection changed.
    /// </summary>
    public enum ConnectionChangedType
    {
        /// <summary>
        /// The element at the start of the connection.
        /// </summary>
        StartElement,
        /// <summary>
        /// The element at the end of the connection.
        /// </summary>
        EndElement
    }
}
