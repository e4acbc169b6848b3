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
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            if (value is Margin)
            {
                PropertyDescriptorCollection props = TypeDescriptor.GetProperties(typeof(Margin), attributes);
                // Fixes the property grid order to match the constructor and text order, instead
                // of alphabetical.
                string[] sortOrder = new string[] { "Left", "Top", "Right", "Bottom" };
                return props.Sort(sortOrder);
            }
            return base.GetProperties(context, value, attributes);
        }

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

        public override object CreateInstance(ITypeDescriptorContext context, IDictionary propertyValues)
        {
            // Missing entries default to 0, so the grid can rebuild a Margin from a partial set of
            // values; a present value that is not a boxed int fails the cast.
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
            // Whitespace only or empty text yields null rather than a Margin.
            string text = ((string) value).Trim();
            if (text.Length == 0)
            {
                return null;
            }
            if (culture == null)
            {
                culture = CultureInfo.CurrentCulture;
            }
            // Only the first character of the culture's list separator is used, so "1, 2, 3, 4" in
            // en-US splits on ',' and int.Parse accepts the surrounding spaces.
            string[] strArray = text.Split(new char[] { culture.TextInfo.ListSeparator[0] });
            // Split always returns at least one element, so this branch cannot fire for non-empty
            // text.
            if (strArray.Length < 1)
            {
                throw new ArgumentException("Invalid Margins format");
            }
            int num = 0;
            int num2 = 0;
            int num3 = 0;
            int num4 = 0;
            // Missing trailing values stay 0: "5" gives Left 5 and the rest 0; entries past the
            // fourth are ignored, and a non-numeric entry throws FormatException.
            if (strArray.Length > 0)
            {
                num = int.Parse(strArray[0]);
            }
            if (strArray.Length > 1)
            {
                num2 = int.Parse(strArray[1]);
            }
            if (strArray.Length > 2)
            {
                num3 = int.Parse(strArray[2]);
            }
            if (strArray.Length > 3)
            {
                num4 = int.Parse(strArray[3]);
            }
            return new Margin(num, num2, num3, num4);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == null)
            {
                throw new ArgumentNullException("destinationType");
            }
            if (value == null)
            {
                // A null value is written as an empty Margin so the string and descriptor paths
                // still produce output.
                value = new Margin();
            }
            if (destinationType == typeof(string))
            {
                Margin margins = (Margin) value;
                if (culture == null)
                {
                    culture = CultureInfo.CurrentCulture;
                }
                // The separator gets a trailing space, e.g. "1, 2, 3, 4"; ConvertFrom trims each
                // part through int.Parse, so the round trip holds.
                string separator = culture.TextInfo.ListSeparator + " ";
                string[] strArray = new string[4];
                int index = 0;
                strArray[index++] = margins.Left.ToString();
                strArray[index++] = margins.Top.ToString();
                strArray[index++] = margins.Right.ToString();
                strArray[index++] = margins.Bottom.ToString();
                return string.Join(separator, strArray);
            }
            if ((destinationType == typeof(InstanceDescriptor)) && (value is Margin))
            {
                Margin margins2 = (Margin) value;
                int num2 = 4;
                object[] arguments = new object[num2];
                Type[] types = new Type[num2];
                arguments[0] = margins2.Left;
                types[0] = typeof(int);
                arguments[1] = margins2.Top;
                types[1] = typeof(int);
                arguments[2] = margins2.Right;
                types[2] = typeof(int);
                arguments[3] = margins2.Bottom;
                types[3] = typeof(int);
                // Designer code is emitted as a call to the four-int constructor in Left, Top,
                // Right, Bottom order, which must keep matching this signature.
                ConstructorInfo constructor = typeof(Margin).GetConstructor(types);
                return new InstanceDescriptor(constructor, arguments);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
