using EldaLix.Forms.Adorners;

namespace EldaLix.SVG.Interface.DataType
{
    /// <summary>
    /// A length attribute value: a number with an optional unit.
    /// </summary>
    public interface ISVGLength
    {
        /// <summary>
        /// The length in user units (pixels).
        /// </summary>
        float Value { get; }

        /// <summary>
        /// The unit the length was written in.
        /// </summary>
        LengthType UnitType { get; }
    }
}
