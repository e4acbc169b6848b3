using EldaLix.SVG.DataType;

namespace EldaLix.SVG.Interface.DataType
{
    /// <summary>
    /// A value that carries a colour, such as a fill or stroke paint.
    /// </summary>
    public interface ISVGColor
    {
        /// <summary>
        /// The colour; never null.
        /// </summary>
        RGBColor RgbColor { get; }
    }
}
