using System.Collections.Generic;
using EldaLix.Forms.Property;

namespace EldaLix.SVG.Document
{
    /// <summary>
    /// An ordered list of custom property items. The document keeps one for every element name
    /// and one for all elements, and builds one per element from them when the element's
    /// properties are shown.
    /// </summary>
    public class ElementImporter
    {
        private readonly List<CustomPropertyItem> items;

        /// <summary>
        /// Creates an empty list.
        /// </summary>
        public ElementImporter()
        {
            items = new List<CustomPropertyItem>();
        }

        /// <summary>
        /// The number of items.
        /// </summary>
        public int Count
        {
            get { return items.Count; }
        }

        /// <summary>
        /// Appends an item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void AddItem(CustomPropertyItem item)
        {
            items.Add(item);
        }

        /// <summary>
        /// Returns an enumerator over the items in the order they were added. It is positioned
        /// before the first item.
        /// </summary>
        /// <returns>The enumerator.</returns>
        public PropertyEnumerator GetPropertyEnumerator()
        {
            return new PropertyEnumerator(this);
        }

        /// <summary>
        /// Walks the items of an <see cref="ElementImporter"/>: MoveNext steps to the next item and
        /// CurrentItem returns it.
        /// </summary>
        public class PropertyEnumerator
        {
            private readonly ElementImporter owner;
            private int index;

            internal PropertyEnumerator(ElementImporter owner)
            {
                this.owner = owner;
                this.index = -1;
            }

            /// <summary>
            /// The item at the current position, or null before the first item and after the
            /// last.
            /// </summary>
            /// <returns>The current item.</returns>
            public CustomPropertyItem CurrentItem()
            {
                if (index < 0 || index >= owner.items.Count)
                {
                    return null;
                }
                return owner.items[index];
            }

            /// <summary>
            /// Steps to the next item.
            /// </summary>
            /// <returns>False when there is no next item.</returns>
            public bool MoveNext()
            {
                if (index < owner.items.Count)
                {
                    index++;
                }
                return index < owner.items.Count;
            }
        }
    }
}
