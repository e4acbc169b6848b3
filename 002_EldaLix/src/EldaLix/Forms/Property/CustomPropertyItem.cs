namespace EldaLix.Forms.Property
{
    using System;
    using System.Xml;
    using EldaLix.SVG;

    /// <summary>
    /// A property the host adds to the elements of a document (VectorControl
    /// AddCustomPropertyForAllElements and AddCustomPropertyForElement). It names the property,
    /// its value type, default value, category and description. The value is kept on each
    /// element as an attribute with the property's name, so it is saved with the document.
    /// An item made with an element id applies only to the element with that id; otherwise it
    /// applies to every element it is added for.
    /// </summary>
    public class CustomPropertyItem : IProperty
    {
        private readonly string name;
        private readonly Type propertyType;
        private readonly object defaultValue;
        private readonly string category;
        private readonly string description;
        private readonly string elementId;

        /// <summary>
        /// A property with no category or description.
        /// </summary>
        public CustomPropertyItem(string name, Type propertyType, object defaultValue)
            : this(name, propertyType, defaultValue, null, null, null)
        {
        }

        /// <summary>
        /// A property shown under <paramref name="category"/> with <paramref name="description"/>.
        /// </summary>
        public CustomPropertyItem(string name, Type propertyType, object defaultValue, string category, string description)
            : this(name, propertyType, defaultValue, category, description, null)
        {
        }

        /// <summary>
        /// A property for the one element whose id is <paramref name="elementId"/>; a null or
        /// empty id makes it apply to every element it is added for.
        /// </summary>
        /// <exception cref="ArgumentNullException">name or propertyType is null.</exception>
        /// <exception cref="XmlException">name is not a valid attribute name.</exception>
        public CustomPropertyItem(string name, Type propertyType, object defaultValue, string category, string description, string elementId)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }
            if (propertyType == null)
            {
                throw new ArgumentNullException("propertyType");
            }
            // The name becomes the attribute that holds the value.
            XmlConvert.VerifyName(name);
            this.name = name;
            this.propertyType = propertyType;
            this.defaultValue = defaultValue;
            this.category = category;
            this.description = description;
            this.elementId = elementId;
        }

        /// <summary>
        /// The property name, which is also the name of the attribute holding its value.
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public Type PropertyType
        {
            get
            {
                return this.propertyType;
            }
        }

        public object DefaultValue
        {
            get
            {
                return this.defaultValue;
            }
        }

        /// <summary>
        /// The property grid category; null when none was given.
        /// </summary>
        public string Category
        {
            get
            {
                return this.category;
            }
        }

        /// <summary>
        /// The property grid description; null when none was given.
        /// </summary>
        public string Description
        {
            get
            {
                return this.description;
            }
        }

        /// <summary>
        /// The id of the one element the property applies to; null or empty for all.
        /// </summary>
        public string ElementId
        {
            get
            {
                return this.elementId;
            }
        }

        /// <summary>
        /// True when the property applies to <paramref name="element"/>: always when the item
        /// names no element id, otherwise only when the element's id equals it.
        /// </summary>
        public bool IsMatch(SVGElement element)
        {
            if (element == null)
            {
                return false;
            }
            if (this.elementId == null || this.elementId.Length == 0)
            {
                return true;
            }
            return element.GetAttribute("id") == this.elementId;
        }

        /// <summary>
        /// The same property bound to <paramref name="element"/>, which reads and writes the
        /// element's value.
        /// </summary>
        public CustomPropertyItem CreateFor(SVGElement element)
        {
            return new CustomPropertyDescriptor(this, element);
        }
    }
}
