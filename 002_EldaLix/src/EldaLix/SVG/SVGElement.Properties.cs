using System;
using System.Collections.Generic;
using System.ComponentModel;
using EldaLix.Forms.Property;
using EldaLix.SVG.Document;
using PropertyDescriptors;

namespace EldaLix.SVG
{
    /// <summary>
    /// What a property grid shows for an element: the element's own properties, followed by the
    /// custom properties the document holds for it (SVGDocument.GetCustomProperties), each exposed
    /// through an ElementPropertyDescriptor under its category and description.
    /// </summary>
    public partial class SVGElement : ICustomTypeDescriptor
    {
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
        {
            PropertyDescriptorCollection own = TypeDescriptor.GetProperties(this, attributes, true);
            SVGDocument document = OwnerDocument;
            ElementImporter custom = document == null ? null : document.GetCustomProperties(this);
            if (custom == null)
            {
                return own;
            }
            List<PropertyDescriptor> all = new List<PropertyDescriptor>();
            foreach (PropertyDescriptor descriptor in own)
            {
                all.Add(descriptor);
            }
            ElementImporter.PropertyEnumerator items = custom.GetPropertyEnumerator();
            while (items.MoveNext())
            {
                CustomPropertyItem item = items.CurrentItem();
                List<Attribute> itemAttributes = new List<Attribute>();
                if (item.Category != null)
                {
                    itemAttributes.Add(new CategoryAttribute(item.Category));
                }
                if (item.Description != null)
                {
                    itemAttributes.Add(new DescriptionAttribute(item.Description));
                }
                PropertyDescriptor descriptor = new ElementPropertyDescriptor(item, this, item.Name, itemAttributes.ToArray());
                // The grid asks only for the properties that carry its filter attributes
                // (Browsable(true) by default).
                if (attributes == null || descriptor.Attributes.Contains(attributes))
                {
                    all.Add(descriptor);
                }
            }
            return new PropertyDescriptorCollection(all.ToArray());
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
        {
            return ((ICustomTypeDescriptor)this).GetProperties(null);
        }

        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }

        AttributeCollection ICustomTypeDescriptor.GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        string ICustomTypeDescriptor.GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        string ICustomTypeDescriptor.GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        TypeConverter ICustomTypeDescriptor.GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }
    }
}
