namespace Messages
{
    /// <summary>
    /// How serious a reported problem is.
    /// </summary>
    public enum ErrorSeverity
    {
        /// <summary>
        /// An error.
        /// </summary>
        Error,
        /// <summary>
        /// A message that is only logged.
        /// </summary>
        LogWin,
        /// <summary>
        /// A warning.
        /// </summary>
        Warning
    }
}
