/// <summary>
/// Unit in which the rulers show lengths. VectorControl.ToPixels and FromPixels convert between
/// these units and pixels at 90 pixels per inch; Pixel and the unknown unit pass through.
/// </summary>
public enum LengthUnit
{
    /// <summary>
    /// No unit chosen; lengths are taken as pixels.
    /// </summary>
    SVG_MEASURE_TYPE_UNKNOWN = 0,

    /// <summary>
    /// Pixels (user units).
    /// </summary>
    Pixel = 1,

    /// <summary>
    /// Points, 72 to the inch.
    /// </summary>
    Point = 2,

    /// <summary>
    /// Inches.
    /// </summary>
    Inch = 3,

    /// <summary>
    /// Centimeters.
    /// </summary>
    Centimeter = 4,

    /// <summary>
    /// Millimeters.
    /// </summary>
    Millimeter = 5,

    /// <summary>
    /// Short name of <see cref="Centimeter"/>; the same value, so it converts the same way.
    /// </summary>
    cm = Centimeter
}
