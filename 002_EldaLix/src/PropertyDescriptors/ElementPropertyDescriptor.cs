/*
 * Adapts an IProperty to the component model's PropertyDescriptor so that a property grid can show
 * and edit it. Values pass through only when the wrapped property is a CustomPropertyDescriptor,
 * and the component argument is never consulted. Reset, reset availability and serialization all
 * compare the current value against the property's DefaultValue.
 */
using System;
using System.ComponentModel;

namespace PropertyDescriptors
{
    using EldaLix.SVG;
    using EldaLix.Forms.Property;

    internal class ElementPropertyDescriptor : PropertyDescriptor
    {
        private SVGElement mElement;        
        private IProperty mProperty;

        public ElementPropertyDescriptor(IProperty p, SVGElement ce, string sValue, Attribute[] atts)
            : base(sValue, atts)
        {
            this.mElement = ce;
            this.mProperty = p;
      
        }
     
        /// <summary>
        /// Reports the runtime type of the wrapped property object itself.
        /// </summary>
        public override Type ComponentType
        {
            get { return this.mProperty.GetType(); }     
        }

        /// <summary>
        /// Read-only status comes only from the attributes given at construction.
        /// </summary>
        public override bool IsReadOnly
        {
            get { return Attributes.Matches(ReadOnlyAttribute.Yes); }
        }

        public override Type PropertyType
        {
            get { return this.mProperty.PropertyType; }
        }

        /// <summary>
        /// With no default there is nothing to reset to; otherwise reset is offered only when the
        /// current value differs from the default.
        /// </summary>
        public override bool CanResetValue(object component)
        {
            if (this.mProperty.DefaultValue == null)
            {
                return false;
            }            
            
            return !object.Equals(this.GetValue(component), this.mProperty.DefaultValue);            
      
        }

        /// <summary>
        /// Any other IProperty reads as null, and SetValue ignores writes to it.
        /// </summary>
        public override object GetValue(object component)
        {
            if (this.mProperty is CustomPropertyDescriptor)
            {

                return ((CustomPropertyDescriptor)this.mProperty).ReadValue();
            }
            return null;
        }

        public override void ResetValue(object component)
        {
            this.SetValue(component, this.mProperty.DefaultValue);
        }

        public override void SetValue(object component, object value)
        {
            if (this.mProperty is CustomPropertyDescriptor)
            {
                ((CustomPropertyDescriptor)this.mProperty).WriteValue(value);
            }
        }

        /// <summary>
        /// A value is serialized only when it differs from the default; a null value with a null
        /// default is not serialized.
        /// </summary>
        public override bool ShouldSerializeValue(object component)
        {
            object o = GetValue(component);
            if(this.mProperty.DefaultValue == null && o == null)
            {
                return false;
            }

            return !object.Equals(o, this.mProperty.DefaultValue);
        }


    }
}
