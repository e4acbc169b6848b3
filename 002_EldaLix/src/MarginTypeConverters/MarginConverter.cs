/*
 * Converts Margin values to and from text of up to four integers, and to an InstanceDescriptor for
 * designer code serialization. For a property grid, it lists Margin's sub-properties in Left, Top,
 * Right, Bottom order, and CreateInstance rebuilds a Margin from their edited values. Parsing
 * splits on the first character of the culture's list separator, and formatting joins with the
 * full separator plus a space. Both use the given culture or, if none, the current one, so text
 * formatted under one culture parses back under the same culture.
 */
namespace MarginTypeConverters
{
    using EldaLix.Forms;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.ComponentModel.Design.Serialization;
    using System.Globalization;
    using System.Reflection;

    internal class MarginConverter : TypeConverter
    {
        /// <summary>
        /// The custom ordering applies only when the value is a Margin. TypeDescriptor's Sort
        /// places the named properties first in the array's order, ahead of any others.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            if (value is Margin)
            {
                PropertyDescriptorCollection props = TypeDescriptor.GetProperties(typeof(Margin), attributes);
                string[] sortOrder = new string[] { "Left", "Top", "Right", "Bottom" };
                return props.Sort(sortOrder);
            }
            return base.GetProperties(context, value, attributes);
        }

        /// <summary>
        /// Returning true makes the property grid rebuild the whole value through CreateInstance
        /// after a sub-property edit, instead of setting that member on the existing object.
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
            if ((destinationType == typeof(InstanceDescriptor)) || (destinationType == typeof(string)))
            {
                return true;
            }
            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Keys that are absent or hold null default to 0. The (int) unboxing needs each present
        /// value to be a boxed int, or it throws InvalidCastException.
        /// </summary>
        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            object obj2 = propertyValues["Left"];
            object obj3 = propertyValues["Top"];
            object obj4 = propertyValues["Right"];
            object obj5 = propertyValues["Bottom"];
            if (obj2 == null)
            {
                obj2 = 0;
            }
            if (obj3 == null)
            {
                obj3 = 0;
            }
            if (obj4 == null)
            {
                obj4 = 0;
            }
            if (obj5 == null)
            {
                obj5 = 0;
            }
            return new Margin((int) obj2, (int) obj3, (int) obj4, (int) obj5);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (!(value is string))
            {
                return base.ConvertFrom(context, culture, value);
            }
            // Blank or whitespace-only text yields null, not a zero Margin.
            string text = ((string) value).Trim();
            if (text.Length == 0)
            {
                return null;
            }
            if (culture == null)
            {
                culture = CultureInfo.CurrentCulture;
            }
            // With a list separator of ",", "1, 2, 3, 4" splits into "1", " 2", " 3" and " 4".
            // int.Parse accepts the leading spaces, so the formatted output of ConvertTo reads
            // back.
            string[] parts = text.Split(new char[] { culture.TextInfo.ListSeparator[0] });
            if (parts.Length < 1)
            {
                throw new ArgumentException("Invalid Margins format");
            }
            int left = 0;
            int top = 0;
            int right = 0;
            int bottom = 0;
            // Missing trailing parts stay 0, so "5,6" gives Margin(5, 6, 0, 0). Parts past the
            // fourth are ignored, and a non-numeric part makes int.Parse throw FormatException.
            if (parts.Length > 0)
            {
                left = int.Parse(parts[0]);
            }
            if (parts.Length > 1)
            {
                top = int.Parse(parts[1]);
            }
            if (parts.Length > 2)
            {
                right = int.Parse(parts[2]);
            }
            if (parts.Length > 3)
            {
                bottom = int.Parse(parts[3]);
            }
            return new Margin(left, top, right, bottom);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == null)
            {
                throw new ArgumentNullException("destinationType");
            }
            // A null value is converted as a new Margin(), so both branches below see an object.
            if (value == null)
            {
                value = new Margin();
            }
            if (destinationType == typeof(string))
            {
                Margin margins = (Margin) value;
                if (culture == null)
                {
                    culture = CultureInfo.CurrentCulture;
                }
                // Under a culture whose list separator is ",", Margin(1, 2, 3, 4) becomes "1, 2,
                // 3, 4".
                string separator = culture.TextInfo.ListSeparator + " ";
                string[] parts = new string[4];
                int index = 0;
                parts[index++] = margins.Left.ToString();
                parts[index++] = margins.Top.ToString();
                parts[index++] = margins.Right.ToString();
                parts[index++] = margins.Bottom.ToString();
                return string.Join(separator, parts);
            }
            // The descriptor names the constructor that takes four ints in Left, Top, Right,
            // Bottom order. The serializer can then emit a constructor call with the current
            // values instead of setting properties one by one.
            if ((destinationType == typeof(InstanceDescriptor)) && (value is Margin))
            {
                Margin margins2 = (Margin) value;
                int argumentCount = 4;
                object[] arguments = new object[argumentCount];
                Type[] types = new Type[argumentCount];
                arguments[0] = margins2.Left;
                types[0] = typeof(int);
                arguments[1] = margins2.Top;
                types[1] = typeof(int);
                arguments[2] = margins2.Right;
                types[2] = typeof(int);
                arguments[3] = margins2.Bottom;
                types[3] = typeof(int);
                ConstructorInfo constructor = typeof(Margin).GetConstructor(types);
                return new InstanceDescriptor(constructor, arguments);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
