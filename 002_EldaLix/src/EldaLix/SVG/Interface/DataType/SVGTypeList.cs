using System.Collections.Generic;

namespace EldaLix.SVG.Interface.DataType
{
    /// <summary>
    /// A list of attribute values. Derived lists restrict the items they take by overriding
    /// <see cref="ValidType"/>.
    /// </summary>
    public class SVGTypeList : SVGType
    {
        private List<ISVGType> items;

        /// <summary>
        /// Creates an empty list.
        /// </summary>
        public SVGTypeList()
        {
            items = new List<ISVGType>();
        }

        /// <summary>
        /// Adds the item at the end. An item that <see cref="ValidType"/> refuses raises an
        /// <see cref="SVGException"/> of type SVG_WRONG_TYPE_ERR and is not added.
        /// </summary>
        public void AppendItem(ISVGType newItem)
        {
            if (!ValidType(newItem))
            {
                throw new SVGException("The list does not take an item of this type.", SVGExceptionType.SVG_WRONG_TYPE_ERR, null);
            }
            items.Add(newItem);
        }

        /// <summary>
        /// Whether the list takes the item. This list takes any item but null.
        /// </summary>
        public virtual bool ValidType(ISVGType svgType)
        {
            return svgType != null;
        }
    }
}
