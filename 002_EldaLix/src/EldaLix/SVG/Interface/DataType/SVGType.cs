namespace EldaLix.SVG.Interface.DataType
{
    /// <summary>
    /// Base class of the attribute value classes (colours, matrices, lists).
    /// </summary>
    public abstract class SVGType : ISVGType
    {
        /// <summary>
        /// For derived classes.
        /// </summary>
        protected SVGType()
        {
        }
    }
}
