/*
 * Converts unit settings, made of a visibility flag and a unit type, to and from text, designer
 * constructor calls and property-grid values. The text form joins the two values with the
 * culture's list separator, and ConvertFrom splits on the first character of that same separator.
 * CreateInstance rebuilds a setting from the grid's edited values, and GetProperties fixes the
 * order in which the grid lists the two properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using System.Globalization;

namespace UnitConversion
{
    class UnitVisibilityConverter: 
        TypeConverter
    {
        public override PropertyDescriptorCollection GetProperties(
            ITypeDescriptorContext context, 
            object value, 
            Attribute[] attributes)
        {
            if (value is EldaLix.Units.UnitSetting)
            {
                PropertyDescriptorCollection props = 
                    TypeDescriptor.GetProperties(
                        typeof(EldaLix.Units.UnitSetting), attributes);
                // Sort lists the properties named by these two table literals first, in this
                // order, ahead of the rest.
                string[] propOrder = new string[] {
                    Resources2.StringTable.GetLiteral(3614), 
                    Resources2.StringTable.GetLiteral(14474)
                };

                return props.Sort(propOrder);
            }
            else
            {
                return base.GetProperties(context, value, attributes);
            }
        }

        public override bool GetCreateInstanceSupported(
            ITypeDescriptorContext context)
        {
            // Returning true makes the grid build a new setting through CreateInstance whenever
            // one of its properties is edited.
            return true;
        }

        public override bool GetPropertiesSupported(
            ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool CanConvertFrom(
            ITypeDescriptorContext context, 
            Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;
            else
                return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(
            ITypeDescriptorContext context, 
            Type destinationType)
        {
            if (destinationType == typeof(
                    InstanceDescriptor) || 
                destinationType == typeof(string))
                return true;
            else
                return base.CanConvertTo(context, destinationType);
        }

        public override object CreateInstance(
            ITypeDescriptorContext context, 
            System.Collections.IDictionary propertyValues)
        {
            object visible = 
                propertyValues[Resources2.StringTable.GetLiteral(3614)];
            object unitType = 
                propertyValues[Resources2.StringTable.GetLiteral(14474)];

            // Missing entries fall back to visible and the unknown unit type, the same defaults
            // ConvertFrom uses.
            if (visible == null)
            {
                visible = true;
            }
            if (unitType == null)
            {
                unitType = LengthUnit.SVG_MEASURE_TYPE_UNKNOWN;
            }

            return new EldaLix.Units.UnitSetting(
                (bool)visible,
                (LengthUnit)unitType);
        }

        public override object ConvertFrom(
            ITypeDescriptorContext context, 
            CultureInfo culture, 
            object value)
        {
            if (!(value is string))
            {
                return base.ConvertFrom(context, culture, value);
            }

            string s = ((string)value).Trim();
            // Blank or whitespace-only text converts to null rather than to a setting.
            if (s.Length == 0)
                return null;
            if (culture == null)
                culture = CultureInfo.CurrentCulture;

            // Only the first character of the culture's list separator is used, so a separator of
            // several characters splits on its first character alone.
            char sep = culture.TextInfo.ListSeparator[0];
            string[] tokens = s.Split(sep);

            if (tokens.Length < 1)
                throw new ArgumentException(
                    Resources2.StringTable.GetLiteral(1128));

            bool visible = true;
            LengthUnit unitType =
                LengthUnit.SVG_MEASURE_TYPE_UNKNOWN;

            if (tokens.Length > 0)
            {
                // bool.Parse throws FormatException when the first token is not a Boolean word, so
                // malformed text fails instead of falling back to a default.
                visible = bool.Parse(tokens[0]);
            }

            if (tokens.Length > 1)
            {
                // IsDefined checks names case-sensitively while Parse ignores case, so in effect
                // only an exact enum name is accepted. Any other second token, including a number,
                // leaves the unit unknown, and tokens after the second are ignored.
                if (
                    (tokens[1] != null) && 
                    Enum.IsDefined(
                        typeof(LengthUnit), 
                        tokens[1].Trim())
                   )
                    unitType =
                        (LengthUnit)
                        Enum.Parse(
                        typeof(LengthUnit),
                        tokens[1].Trim(),
                        true);
            }

            return new EldaLix.Units.UnitSetting(
                visible,
                unitType);
        }

        public override object ConvertTo(
            ITypeDescriptorContext context, 
            CultureInfo culture, 
            object value, 
            Type destinationType)
        {
            // A null target type is rejected before anything else; a null value is then treated as
            // a default setting.
            if (destinationType == null)
            {
                throw new ArgumentNullException(
                    Resources2.StringTable.GetLiteral(1140));
            }
            if (value == null)
            {
                value = new EldaLix.Units.UnitSetting();
            }

            if (destinationType == typeof(string))
            {
                // A value that is not a UnitSetting fails this cast.
                EldaLix.Units.UnitSetting setting =
                    (EldaLix.Units.UnitSetting)value;

                if (culture == null)
                    culture = CultureInfo.CurrentCulture;

                // The joiner is the full list separator followed by a table literal. ConvertFrom
                // splits on the separator's first character and trims the unit token when reading
                // it back.
                string o = culture.TextInfo.ListSeparator + 
                    Resources2.StringTable.GetLiteral(24);

                string[] args = new string[2];
                int i0 = 0;
                // A visible setting yields the first token True, which bool.Parse accepts on the
                // way back. The unit is written as its enum name.
                args[i0++] = Convert.ToString(setting.Visible);
                args[i0++] = Convert.ToString(setting.UnitType);

                string s = String.Join(
                    o,
                    args);
                return s;
            }

            if (destinationType == typeof(InstanceDescriptor) && 
                value is EldaLix.Units.UnitSetting)
            {
                EldaLix.Units.UnitSetting setting =
                    (EldaLix.Units.UnitSetting)value;
                // Points designer serialization at the public (bool, LengthUnit) constructor, so
                // generated code recreates the setting with the same two values.
                ConstructorInfo ctor =
                    typeof(EldaLix.Units.UnitSetting).GetConstructor(
                        new Type[] {
                            typeof(bool), 
                            typeof(LengthUnit)
                        });

                object[] args = new object[] { setting.Visible, setting.UnitType };
                return new InstanceDescriptor(
                    ctor,
                    args);
            }

            return base.ConvertTo(
                context, 
                culture, 
                value, 
                destinationType);
        }

    }
}
