namespace EldaLix.SVG
{
    /// <summary>
    /// How a connection line is routed between the elements it joins. The control writes it onto
    /// each connection it creates.
    /// </summary>
    public enum ConnectionType
    {
        /// <summary>
        /// The route follows the connected elements when they move. The value is 3, the value the
        /// designer stores for the default.
        /// </summary>
        Dynamic = 3
    }
}
