namespace EldaLix.SVG.Interface.DataType
{
    /// <summary>
    /// Marks the types that hold a parsed SVG attribute value. Lists of values accept only items
    /// of this kind (see <see cref="SVGTypeList"/>).
    /// </summary>
    public interface ISVGType
    {
    }
}
