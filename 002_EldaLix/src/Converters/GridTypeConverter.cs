/*
 * Lets designers and property grids edit an EldaLix.Forms.Grid. GetProperties shows the grid's
 * properties in a fixed order. CreateInstance rebuilds a grid from edited sub-property values.
 * ConvertFrom and ConvertTo parse and format a grid as a single culture-separated string.
 * ConvertTo can also turn a grid into a constructor call for code serialization. Parsing,
 * formatting and CreateInstance use the same five values in constructor order (bool, int, Color,
 * bool, GridType) and the same defaults when a value is absent.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;

namespace Converters {
internal class GridTypeConverter : TypeConverter
{
    
    /// <summary>
    /// Only Grid components get the custom order. The six string-table names come first, in the
    /// order given, and any other properties follow in the collection's default sort. Other
    /// components fall back to the base converter.
    /// </summary>
    public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object component, Attribute[] attributes)
    {
        if (component is EldaLix.Forms.Grid)
        {
            var collection = TypeDescriptor.GetProperties(typeof(EldaLix.Forms.Grid), attributes);
            string[] properties = new string[]
            {
                Resources2.StringTable.GetLiteral(3614), 
                Resources2.StringTable.GetLiteral(23570), 
                Resources2.StringTable.GetLiteral(3644), 
                Resources2.StringTable.GetLiteral(3658), 
                Resources2.StringTable.GetLiteral(23582), 
                Resources2.StringTable.GetLiteral(23606)
            };
            return collection.Sort(properties);
        }
        return base.GetProperties(context, component, attributes);
    }

    /// <summary>
    /// Returning true makes a property grid call CreateInstance with all current sub-property
    /// values whenever one of them is edited, instead of setting that property on the existing
    /// grid.
    /// </summary>
    public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
    {
        return true;
    }

    public override bool GetPropertiesSupported(ITypeDescriptorContext context)
    {
        return true;
    }

    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
        if (sourceType == typeof(string))
        {
            return true;
        }
        return base.CanConvertFrom(context, sourceType);
    }

    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
        if (destinationType == typeof(InstanceDescriptor) || destinationType == typeof(string))
        {
            return true;
        }
        return base.CanConvertTo(context, destinationType);
    }

    /// <summary>
    /// A key missing from the dictionary gives null and falls back to the same default ConvertFrom
    /// uses, so a partial dictionary still yields a grid. Each non-null value is cast straight to
    /// its constructor parameter type, so a value of another type throws InvalidCastException.
    /// </summary>
    public override object CreateInstance(ITypeDescriptorContext context, System.Collections.IDictionary propertyValues)
    {
        var visible = propertyValues[Resources2.StringTable.GetLiteral(3614)];
        var size = propertyValues[Resources2.StringTable.GetLiteral(23570)];
        var color = propertyValues[Resources2.StringTable.GetLiteral(3644)];
        var drawBorder = propertyValues[Resources2.StringTable.GetLiteral(23582)];
        var gridType = propertyValues[Resources2.StringTable.GetLiteral(23606)];

        if (visible == null) visible = true;
        if (size == null) size = 10;
        if (color == null) color = System.Drawing.Color.LightGray;
        if (drawBorder == null) drawBorder = true;
        if (gridType == null) gridType = EldaLix.Forms.GridType.Line;

        return new EldaLix.Forms.Grid((bool)visible, (int)size, (System.Drawing.Color)color, (bool)drawBorder, (EldaLix.Forms.GridType)gridType);
    }

    /// <summary>
    /// Splits on the first character of the culture's list separator and fills the values left to
    /// right; absent trailing fields keep their defaults. Example with separator ';': "True; 12"
    /// gives true, size 12, and LightGray, true and GridType.Line for the rest. Empty or
    /// whitespace-only text returns null rather than a grid.
    /// </summary>
    public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
    {
        if (!(value is string)) return base.ConvertFrom(context, culture, value);

        var text = ((string)value).Trim();
        if (text.Length == 0) return null;
        if (culture == null) culture = System.Globalization.CultureInfo.CurrentCulture;
        var sep = culture.TextInfo.ListSeparator[0];
        var fields = text.Split(sep);

        if (fields.Length < 1) throw new ArgumentException(Resources2.StringTable.GetLiteral(1128));

        var visible = true;
        var size = 10;
        var color = System.Drawing.Color.LightGray;
        var drawBorder = true;
        var gridType = EldaLix.Forms.GridType.Line;

        // bool.Parse accepts only true or false in any letter case, so any other text in the first
        // or fourth field throws and fails the whole conversion.
        if (fields.Length >= 1) visible = bool.Parse(fields[0]);
        if (fields.Length >= 2) 
        {
            var converter = new Int32Converter();
            size = (int)converter.ConvertFrom(context, culture, fields[1]);
        }
        if (fields.Length >= 3) 
        {
            var converter = new System.Drawing.ColorConverter();
            color = (System.Drawing.Color)converter.ConvertFrom(context, culture, fields[2]);
        }
        if (fields.Length >= 4) drawBorder = bool.Parse(fields[3]);
        // The last field is used only if it exactly names a defined GridType member; this name
        // check is case-sensitive. Any other text keeps Line instead of throwing.
        if (fields.Length >= 5 && Enum.IsDefined(typeof(EldaLix.Forms.GridType), fields[4])) 
            gridType = (EldaLix.Forms.GridType)Enum.Parse(typeof(EldaLix.Forms.GridType), fields[4]);

        return new EldaLix.Forms.Grid(visible, size, color, drawBorder, gridType);
    }

    /// <summary>
    /// The string form joins the five values in the order ConvertFrom reads them, separated by the
    /// culture's list separator followed by one more string-table literal.
    /// </summary>
    public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
    {
        if (destinationType == null) throw new ArgumentNullException(Resources2.StringTable.GetLiteral(1140));
        
        if (value == null) value = default(EldaLix.Forms.Grid);

        if (destinationType == typeof(string))
        {
            var grid = (EldaLix.Forms.Grid)value;
            if (culture == null) culture = System.Globalization.CultureInfo.CurrentCulture;
            var sep = culture.TextInfo.ListSeparator + Resources2.StringTable.GetLiteral(24);
            var fields = new string[5];
            var fieldIndex = 0;
            
            fields[fieldIndex++] = Convert.ToString(grid.Visible);
            fields[fieldIndex++] = Convert.ToString(grid.Size);
            
            var converter = new System.Drawing.ColorConverter();
            // Named and empty colors go through ColorConverter. Any other color is written as 0x
            // plus eight hex ARGB digits; for example, opaque RGB (0,128,0) made with FromArgb
            // becomes 0xFF008000.
            fields[fieldIndex++] = grid.Color.IsNamedColor || grid.Color.IsEmpty ? converter.ConvertToString(context, culture, grid.Color) : "0x" + grid.Color.ToArgb().ToString("X8", System.Globalization.CultureInfo.InvariantCulture);
            
            fields[fieldIndex++] = Convert.ToString(grid.DrawBorder);
            fields[fieldIndex++] = Convert.ToString(grid.GridType);
            
            return string.Join(sep, fields);
        }
        
        // Builds a descriptor for the constructor whose parameters are exactly (bool, int, Color,
        // bool, GridType), so designer serialization can emit a constructor call with the grid's
        // current values. If no such constructor exists, the request goes to the base converter.
        if (destinationType == typeof(InstanceDescriptor) && value is EldaLix.Forms.Grid)
        {
            var grid = (EldaLix.Forms.Grid)value;
            var length = 5;
            var args = new object[length];
            var types = new Type[length];
            
            args[0] = grid.Visible; types[0] = typeof(bool);
            args[1] = grid.Size; types[1] = typeof(int);
            args[2] = grid.Color; types[2] = typeof(System.Drawing.Color);
            args[3] = grid.DrawBorder; types[3] = typeof(bool);
            args[4] = grid.GridType; types[4] = typeof(EldaLix.Forms.GridType);
            
            var info = typeof(EldaLix.Forms.Grid).GetConstructor(types);
            if (info != null) 
            {
                var descriptor = new InstanceDescriptor(info, args);
                return descriptor;
            }
        }
        
        return base.ConvertTo(context, culture, value, destinationType);
    }
}
}
