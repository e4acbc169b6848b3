namespace EldaLix.SVG.Interface.DataType
{
    /// <summary>
    /// What the change of an attribute affects in an element's drawing.
    /// </summary>
    public enum AttributeChangeFlags
    {
        /// <summary>
        /// The change needs the element's geometry and style to be taken again.
        /// </summary>
        None,
        /// <summary>
        /// The change moves or resizes the element only.
        /// </summary>
        Affects_OnlyPositionAndSizePerSVGEleemnt
    }
}
