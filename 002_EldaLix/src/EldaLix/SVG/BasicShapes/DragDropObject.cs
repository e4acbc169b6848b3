namespace EldaLix.SVG.BasicShapes
{
    /// <summary>
    /// The drag and drop data format under which a shape (an <see cref="IPathElement"/>) is
    /// dragged onto the control.
    /// </summary>
    public static class DragDropObject
    {
        /// <summary>
        /// The data format name.
        /// </summary>
        public static readonly string DataFormat = typeof(DragDropObject).FullName;
    }
}
