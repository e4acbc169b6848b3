namespace ActionModel
{
    /// <summary>
    /// What an element does when it is activated. The names are written and read as text by
    /// TypedValue, in the form kind(value).
    /// </summary>
    internal enum ActionKind
    {
        /// <summary>
        /// No action.
        /// </summary>
        None,

        /// <summary>
        /// Shows the value as a message.
        /// </summary>
        Message,

        /// <summary>
        /// Writes a mail to the address in the value.
        /// </summary>
        Mail,

        /// <summary>
        /// Runs the program named in the value.
        /// </summary>
        ExecuteProgram,

        /// <summary>
        /// Opens the file named in the value.
        /// </summary>
        OpenFile,

        /// <summary>
        /// Opens the address in the value.
        /// </summary>
        OpenHref
    }
}
