/*
 * Bundles the values of a message with its error severity for delivery through an event.
 */
using System;

namespace Messages
{
    /// <summary>
    /// Provides the values of a message and its severity.
    /// </summary>
    internal class ObjectsEventArgs : System.EventArgs
    {
        private object[] values;
        private ErrorSeverity severity;

        /// <summary>
        /// The array reference is kept as passed, so the caller and handlers share one instance.
        /// </summary>
        internal ObjectsEventArgs(object[] values, ErrorSeverity severity)
        {
            this.values = values;
            this.severity = severity;
        }

        public object[] Values()
        {
            return this.values;
        }

        public ErrorSeverity Severity()
        {
            return this.severity;
        }
    }
}
