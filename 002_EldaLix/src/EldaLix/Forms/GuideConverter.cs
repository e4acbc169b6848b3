namespace EldaLix.Forms
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.ComponentModel.Design.Serialization;
    using System.Drawing;
    using System.Globalization;
    using System.Reflection;

    /// <summary>
    /// Converts a Guide to and from text ("visible, lock, color") and to an InstanceDescriptor of
    /// its three-argument constructor, and lists its properties in constructor order.
    /// </summary>
    internal class GuideConverter : TypeConverter
    {
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            if (value is Guide)
            {
                PropertyDescriptorCollection props = TypeDescriptor.GetProperties(typeof(Guide), attributes);
                // The grid shows the properties in constructor and text order, not alphabetically.
                string[] sortOrder = new string[] { "Visible", "Lock", "Color" };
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
            // Missing entries take the control's default guide: visible, unlocked, blue.
            object visible = propertyValues["Visible"];
            object islock = propertyValues["Lock"];
            object color = propertyValues["Color"];
            if (visible == null)
            {
                visible = true;
            }
            if (islock == null)
            {
                islock = false;
            }
            if (color == null)
            {
                color = Color.Blue;
            }
            return new Guide((bool)visible, (bool)islock, (Color)color);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (!(value is string))
            {
                return base.ConvertFrom(context, culture, value);
            }
            // Whitespace only or empty text yields null rather than a Guide.
            string text = ((string)value).Trim();
            if (text.Length == 0)
            {
                return null;
            }
            if (culture == null)
            {
                culture = CultureInfo.CurrentCulture;
            }
            // The text splits into at most three parts on the first character of the list
            // separator, so a color written as "R, G, B" stays whole in the last part.
            string[] parts = text.Split(new char[] { culture.TextInfo.ListSeparator[0] }, 3);
            if (parts.Length < 1)
            {
                throw new ArgumentException("Invalid Guide format");
            }
            // Missing trailing parts keep the defaults: "False" gives a hidden, unlocked, blue
            // guide. A part that is not a bool or a color throws.
            bool visible = true;
            bool islock = false;
            Color color = Color.Blue;
            if (parts.Length > 0)
            {
                visible = bool.Parse(parts[0].Trim());
            }
            if (parts.Length > 1)
            {
                islock = bool.Parse(parts[1].Trim());
            }
            if (parts.Length > 2)
            {
                ColorConverter converter = new ColorConverter();
                color = (Color)converter.ConvertFrom(context, culture, parts[2].Trim());
            }
            return new Guide(visible, islock, color);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == null)
            {
                throw new ArgumentNullException("destinationType");
            }
            if (value == null)
            {
                // A null value is written as an empty Guide so the string and descriptor paths
                // still produce output.
                value = new Guide();
            }
            if (destinationType == typeof(string) && value is Guide)
            {
                Guide guide = (Guide)value;
                if (culture == null)
                {
                    culture = CultureInfo.CurrentCulture;
                }
                // The separator gets a trailing space, e.g. "True, False, Blue"; ConvertFrom trims
                // each part, so the round trip holds.
                string separator = culture.TextInfo.ListSeparator + " ";
                string[] parts = new string[3];
                parts[0] = guide.Visible.ToString();
                parts[1] = guide.Lock.ToString();
                ColorConverter converter = new ColorConverter();
                parts[2] = converter.ConvertToString(context, culture, guide.Color);
                return string.Join(separator, parts);
            }
            if (destinationType == typeof(InstanceDescriptor) && value is Guide)
            {
                Guide guide = (Guide)value;
                object[] arguments = new object[] { guide.Visible, guide.Lock, guide.Color };
                Type[] types = new Type[] { typeof(bool), typeof(bool), typeof(Color) };
                // Designer code is emitted as a call to the (visible, lock, color) constructor.
                ConstructorInfo constructor = typeof(Guide).GetConstructor(types);
                if (constructor != null)
                {
                    return new InstanceDescriptor(constructor, arguments);
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
