namespace Diagnostics2
{
    /// <summary>
    /// The start-up hook that the style and drawing types call from their constructors before
    /// they build their shared defaults.
    /// </summary>
    internal static class Bootstrap
    {
        /// <summary>
        /// Called before a type builds its shared defaults. The library keeps no process-wide
        /// state of its own to prepare: every type builds its defaults in its own static
        /// constructor, and the hidden-string table needs no loading, so the call returns at once.
        /// It may be called any number of times, from any thread.
        /// </summary>
        internal static void EnsureLoaded()
        {
        }
    }
}
