namespace ConnectionEditing
{
    /// <summary>
    /// What a drag in a connection-aware tool is doing.
    /// </summary>
    public enum DragMode
    {
        /// <summary>
        /// No drag in progress.
        /// </summary>
        None,
        /// <summary>
        /// An end of a connection is being moved to a new target.
        /// </summary>
        UpdateConnection,
        /// <summary>
        /// A whole connection is being moved.
        /// </summary>
        MoveConnection
    }
}
