namespace EldaLix.Forms.Property
{
    using System;

    /// <summary>
    /// A property shown for an element in the property grid: its value type and the value it
    /// takes when nothing is set.
    /// </summary>
    public interface IProperty
    {
        /// <summary>
        /// The type of the property's value.
        /// </summary>
        Type PropertyType { get; }

        /// <summary>
        /// The value the property has when the element holds none; null when there is no default,
        /// in which case the property cannot be reset.
        /// </summary>
        object DefaultValue { get; }
    }
}
