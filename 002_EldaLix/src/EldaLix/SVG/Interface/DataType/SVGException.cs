using System;

namespace EldaLix.SVG.Interface.DataType
{
    /// <summary>
    /// Raised by the attribute value types for values they cannot read or items they cannot take.
    /// </summary>
    public class SVGException : Exception
    {
        private SVGExceptionType exceptionType;

        /// <summary>
        /// Creates the exception with its message, its kind and the exception that caused it (or
        /// null).
        /// </summary>
        public SVGException(string message, SVGExceptionType exceptionType, Exception innerException)
            : base(message, innerException)
        {
            this.exceptionType = exceptionType;
        }

        /// <summary>
        /// What went wrong.
        /// </summary>
        public SVGExceptionType ExceptionType
        {
            get
            {
                return exceptionType;
            }
        }
    }
}
