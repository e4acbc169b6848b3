using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;

namespace Converters {
internal class GridTypeConverter : TypeConverter
{
    
    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext d, object e, Attribute[] g)
    {
        if (e is EldaLix.Forms.Grid)
        {
            var collection = TypeDescriptor.GetProperties(typeof(EldaLix.Forms.Grid), g);
            string[] properties = new string[]
            {
                Resources2.StringTable.GetLiteral(3614), 
                Resources2.StringTable.GetLiteral(23570), 
                Resources2.StringTable.GetLiteral(3644), 
                Resources2.StringTable.GetLiteral(3658), 
                Resources2.StringTable.GetLiteral(23582), 
                Resources2.StringTable.GetLiteral(23606)
            };
            // Sorting by this name list fixes the order in which the grid's properties appear in a
            // property editor. CreateInstance reads five of these same names as dictionary keys.
            return collection.Sort(properties);
        }
        return base.GetProperties(d, e, g);
    }

    public override bool GetCreateInstanceSupported(ITypeDescriptorContext d)
    {
        return true;
    }

    public override bool GetPropertiesSupported(ITypeDescriptorContext d)
    {
        return true;
    }

    public override bool CanConvertFrom(ITypeDescriptorContext d, Type e)
    {
        if (e == typeof(string))
        {
            return true;
        }
        return base.CanConvertFrom(d, e);
    }

    public override bool CanConvertTo(ITypeDescriptorContext d, Type e)
    {
        if (e == typeof(InstanceDescriptor) || e == typeof(string))
        {
            return true;
        }
        return base.CanConvertTo(d, e);
    }

    public override object CreateInstance(ITypeDescriptorContext d, System.Collections.IDictionary e)
    {
        var t1 = e[Resources2.StringTable.GetLiteral(3614)];
        var t2 = e[Resources2.StringTable.GetLiteral(23570)];
        var t3 = e[Resources2.StringTable.GetLiteral(3644)];
        var t4 = e[Resources2.StringTable.GetLiteral(23582)];
        var t5 = e[Resources2.StringTable.GetLiteral(23606)];

        // A key missing from the dictionary falls back to the same defaults that ConvertFrom uses:
        // true, 10, LightGray, true and Line.
        if (t1 == null) t1 = true;
        if (t2 == null) t2 = 10;
        if (t3 == null) t3 = System.Drawing.Color.LightGray;
        if (t4 == null) t4 = true;
        if (t5 == null) t5 = EldaLix.Forms.GridType.Line;

        return new EldaLix.Forms.Grid((bool)t1, (int)t2, (System.Drawing.Color)t3, (bool)t4, (EldaLix.Forms.GridType)t5);
    }

    public override object ConvertFrom(ITypeDescriptorContext d, System.Globalization.CultureInfo e, object g)
    {
        if (!(g is string)) return base.ConvertFrom(d, e, g);

        var text = ((string)g).Trim();
        // Blank or all-whitespace text converts to null, not to a default grid.
        if (text.Length == 0) return null;
        if (e == null) e = System.Globalization.CultureInfo.CurrentCulture;
        // Only the first character of the culture's list separator is used to split the text, so
        // the fields depend on the culture in effect.
        var sep = e.TextInfo.ListSeparator[0];
        var fields = text.Split(sep);

        if (fields.Length < 1) throw new ArgumentException(Resources2.StringTable.GetLiteral(1128));

        var t1 = true;
        var t2 = 10;
        var t3 = System.Drawing.Color.LightGray;
        var t4 = true;
        var t5 = EldaLix.Forms.GridType.Line;

        // Fields are positional: visible, size, color, border, grid type. Trailing fields that are
        // absent keep their defaults. For example, with a ';' separator, "false;20" gives a hidden
        // grid of size 20 that keeps LightGray, border true and Line.
        if (fields.Length >= 1) t1 = bool.Parse(fields[0]);
        if (fields.Length >= 2) 
        {
            var converter = new Int32Converter();
            t2 = (int)converter.ConvertFrom(d, e, fields[1]);
        }
        if (fields.Length >= 3) 
        {
            var converter = new System.Drawing.ColorConverter();
            t3 = (System.Drawing.Color)converter.ConvertFrom(d, e, fields[2]);
        }
        if (fields.Length >= 4) t4 = bool.Parse(fields[3]);
        // An unrecognised grid type name is ignored and Line is kept, while a malformed bool or
        // number throws.
        if (fields.Length >= 5 && Enum.IsDefined(typeof(EldaLix.Forms.GridType), fields[4])) 
            t5 = (EldaLix.Forms.GridType)Enum.Parse(typeof(EldaLix.Forms.GridType), fields[4]);

        return new EldaLix.Forms.Grid(t1, t2, t3, t4, t5);
    }

    public override object ConvertTo(ITypeDescriptorContext d, System.Globalization.CultureInfo e, object g, Type i)
    {
        if (i == null) throw new ArgumentNullException(Resources2.StringTable.GetLiteral(1140));
        
        if (g == null) g = default(EldaLix.Forms.Grid);

        if (i == typeof(string))
        {
            var t = (EldaLix.Forms.Grid)g;
            if (e == null) e = System.Globalization.CultureInfo.CurrentCulture;
            var sep = e.TextInfo.ListSeparator + Resources2.StringTable.GetLiteral(24);
            // The field order here must match the positions ConvertFrom reads, or a round trip
            // through text swaps values.
            var fields = new string[5];
            var i2 = 0;
            
            fields[i2++] = Convert.ToString(t.Visible);
            fields[i2++] = Convert.ToString(t.Size);
            
            var converter = new System.Drawing.ColorConverter();
            fields[i2++] = t.Color.IsNamedColor || t.Color.IsEmpty ? converter.ConvertToString(d, e, t.Color) : "0x" + t.Color.ToArgb().ToString("X8", System.Globalization.CultureInfo.InvariantCulture);
            
            fields[i2++] = Convert.ToString(t.DrawBorder);
            fields[i2++] = Convert.ToString(t.GridType);
            
            return string.Join(sep, fields);
        }
        
        // An InstanceDescriptor lets designer serialization emit a call to the five-argument
        // constructor.
        if (i == typeof(InstanceDescriptor) && g is EldaLix.Forms.Grid)
        {
            var t = (EldaLix.Forms.Grid)g;
            var length = 5;
            var args = new object[length];
            var types = new Type[length];
            
            args[0] = t.Visible; types[0] = typeof(bool);
            args[1] = t.Size; types[1] = typeof(int);
            args[2] = t.Color; types[2] = typeof(System.Drawing.Color);
            args[3] = t.DrawBorder; types[3] = typeof(bool);
            args[4] = t.GridType; types[4] = typeof(EldaLix.Forms.GridType);
            
            var info = typeof(EldaLix.Forms.Grid).GetConstructor(types);
            // If no constructor with exactly these parameter types exists, conversion falls
            // through to the base converter.
            if (info != null) 
            {
                var descriptor = new InstanceDescriptor(info, args);
                return descriptor;
            }
        }
        
        return base.ConvertTo(d, e, g, i);
    }
}
}
