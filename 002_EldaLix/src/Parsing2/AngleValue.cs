using System;
using System.Text.RegularExpressions;
using Styles = ValueTypes;

namespace Parsing2 {
internal class AngleValue : Styles.ValueBase
{
    private static Regex pattern = new Regex(Resources2.StringTable.GetLiteral(22894));
    private Stubs.Placeholder.AngleUnit unit;
    private float number;

    public AngleValue(string d)
    {
        Parse(d);
    }

    public float Value
    {
        get
        {
            var t = 0f;
            switch (unit)
            {
                case Stubs.Placeholder.AngleUnit.Deg:
                // A number with no unit is treated as degrees.
                case Stubs.Placeholder.AngleUnit.Unspecified:
                    t = number;
                    break;
                case Stubs.Placeholder.AngleUnit.Grad:
                    // Grads to degrees: 100 grad becomes 90.
                    t = number * 180f / 200f;
                    break;
                case Stubs.Placeholder.AngleUnit.Rad:
                    // Radians to degrees: about 3.1416 rad becomes 180.
                    t = number * 180f / (float)Math.PI;
                    break;
            }
            return t;
        }
    }

    public Byte GetUnitCode()
    {
        // Returns the unit's underlying integer value narrowed to a byte.
        return (Byte)(Int32)unit;
    }

    private void Parse(string d)
    {
        // Text that fails to match leaves number at 0, so Value returns 0.
        var t1 = pattern.Match(d.Trim());
        if (t1.Success)
        {
            var t2 = t1.Groups[Resources2.StringTable.GetLiteral(22882)].Value;
            if (t2 == Resources2.StringTable.GetLiteral(22860))
            {
                unit = Stubs.Placeholder.AngleUnit.Grad;
            }
            else if (t2 == Resources2.StringTable.GetLiteral(22872))
            {
                unit = Stubs.Placeholder.AngleUnit.Rad;
            }
            else if (t2 == Resources2.StringTable.GetLiteral(22850))
            {
                unit = Stubs.Placeholder.AngleUnit.Deg;
            }
            else
            {
                unit = Stubs.Placeholder.AngleUnit.Unspecified;
            }
            number = Conversion.ScientificNumber.ParseFloat(t1.Groups[Resources2.StringTable.GetLiteral(12016)].Value);
        }
    }
}
}
