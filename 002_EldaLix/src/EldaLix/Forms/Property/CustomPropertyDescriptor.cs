namespace EldaLix.Forms.Property
{
    using System;
    using System.ComponentModel;
    using EldaLix.SVG;

    /// <summary>
    /// A custom property bound to one element (made by CustomPropertyItem.CreateFor). The value is
    /// the element's attribute named after the property, converted to and from the property type
    /// with the type's TypeConverter in the invariant culture.
    /// </summary>
    internal class CustomPropertyDescriptor : CustomPropertyItem
    {
        private readonly SVGElement element;

        internal CustomPropertyDescriptor(CustomPropertyItem definition, SVGElement element)
            : base(definition.Name, definition.PropertyType, definition.DefaultValue, definition.Category, definition.Description, definition.ElementId)
        {
            this.element = element;
        }

        /// <summary>
        /// The element whose value this property reads and writes.
        /// </summary>
        internal SVGElement Element
        {
            get
            {
                return this.element;
            }
        }

        /// <summary>
        /// Reads the value: the default when the element has no such attribute or its text does
        /// not convert to the property type.
        /// </summary>
        internal object ReadValue()
        {
            if (this.element == null || !this.element.HasAttribute(this.Name))
            {
                return this.DefaultValue;
            }
            string text = this.element.GetAttribute(this.Name);
            if (this.PropertyType == typeof(string) || this.PropertyType == typeof(object))
            {
                return text;
            }
            TypeConverter converter = TypeDescriptor.GetConverter(this.PropertyType);
            if (!converter.CanConvertFrom(typeof(string)))
            {
                return this.DefaultValue;
            }
            try
            {
                return converter.ConvertFromInvariantString(text);
            }
            catch (Exception)
            {
                // Converters wrap a malformed value in a plain Exception, so any failure means
                // the text does not hold a value of this type.
                return this.DefaultValue;
            }
        }

        /// <summary>
        /// Writes the value into the element's attribute; null removes the attribute, so the
        /// property reads as its default again.
        /// </summary>
        internal void WriteValue(object value)
        {
            if (this.element == null)
            {
                return;
            }
            if (value == null)
            {
                this.element.RemoveAttribute(this.Name);
                return;
            }
            string text = value as string;
            if (text == null)
            {
                text = TypeDescriptor.GetConverter(value.GetType()).ConvertToInvariantString(value);
            }
            this.element.SetAttribute(this.Name, text);
        }
    }
}
