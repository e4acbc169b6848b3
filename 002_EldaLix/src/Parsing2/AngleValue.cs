/*
 * Parses angle text with a regular expression from the string table into a number and a unit, and
 * converts it to degrees on request. Text that does not match leaves the number at 0 and the unit
 * at the enum's default value.
 */
using System;
using System.Text.RegularExpressions;
using Styles = ValueTypes;

namespace Parsing2 {
internal class AngleValue : Styles.ValueBase
{
    private static Regex pattern = new Regex(Resources2.StringTable.GetLiteral(22894));
    private Stubs.Placeholder.AngleUnit unit;
    private float number;

    public AngleValue(string text)
    {
        Parse(text);
    }

    /// <summary>
    /// Degrees and unspecified units pass through unchanged; grads are multiplied by 180/200 and
    /// radians by 180/π. Example: 100 grad gives 90, and π rad gives 180. Any unit not listed gives
    /// 0.
    /// </summary>
    public float Value
    {
        get
        {
            var degrees = 0f;
            switch (unit)
            {
                case Stubs.Placeholder.AngleUnit.Deg:
                case Stubs.Placeholder.AngleUnit.Unspecified:
                    degrees = number;
                    break;
                case Stubs.Placeholder.AngleUnit.Grad:
                    degrees = number * 180f / 200f;
                    break;
                case Stubs.Placeholder.AngleUnit.Rad:
                    degrees = number * 180f / (float)Math.PI;
                    break;
            }
            return degrees;
        }
    }

    public Byte GetUnitCode()
    {
        // Returns the unit's underlying integer value narrowed to a byte.
        return (Byte)(Int32)unit;
    }

    private void Parse(string text)
    {
        var match = pattern.Match(text.Trim());
        if (match.Success)
        {
            var unitText = match.Groups[Resources2.StringTable.GetLiteral(22882)].Value;
            // The unit group's text is compared exactly with three literals; any other text counts
            // as Unspecified, which Value reads as degrees.
            if (unitText == Resources2.StringTable.GetLiteral(22860))
            {
                unit = Stubs.Placeholder.AngleUnit.Grad;
            }
            else if (unitText == Resources2.StringTable.GetLiteral(22872))
            {
                unit = Stubs.Placeholder.AngleUnit.Rad;
            }
            else if (unitText == Resources2.StringTable.GetLiteral(22850))
            {
                unit = Stubs.Placeholder.AngleUnit.Deg;
            }
            else
            {
                unit = Stubs.Placeholder.AngleUnit.Unspecified;
            }
            number = Conversion.ScientificNumber.ParseFloat(match.Groups[Resources2.StringTable.GetLiteral(12016)].Value);
        }
    }
}
}
