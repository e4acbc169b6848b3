namespace EldaLix.Forms
{
    /// <summary>
    /// Which end of a connection a connection target is being looked for.
    /// </summary>
    public enum ConnectionTargetType
    {
        /// <summary>
        /// No particular end.
        /// </summary>
        None,
        /// <summary>
        /// Either end.
        /// </summary>
        Any,
        /// <summary>
        /// The start of a connection.
        /// </summary>
        StartElement,
        /// <summary>
        /// The end of a connection.
        /// </summary>
        EndElement,
        /// <summary>
        /// A source element: it connects without asking the control.
        /// </summary>
        Source,
        /// <summary>
        /// A branch split off an existing connection.
        /// </summary>
        Branch
    }
}
