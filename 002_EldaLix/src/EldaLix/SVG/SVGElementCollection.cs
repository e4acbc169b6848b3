using System.Collections;
using System.Collections.Generic;
using Events;
using Handlers;

namespace EldaLix.SVG
{
    /// <summary>
    /// An ordered list of elements that can report its changes, as the selection and the
    /// element lists of the document and the canvas use it.
    /// </summary>
    public class SVGElementCollection : IEnumerable<SVGElement>
    {
        private List<SVGElement> items;
        private bool notifyChanges;
        private bool isChanged;

        /// <summary>
        /// Raised after the content of the collection changed, while notifications are on.
        /// </summary>
        internal event ElementEventHandler CollectionChanged;

        /// <summary>
        /// Raised with the elements that were added or removed, while notifications are on.
        /// </summary>
        internal event ElementEventHandler ElementsChanged;

        /// <summary>
        /// Creates an empty collection.
        /// </summary>
        public SVGElementCollection()
        {
            items = new List<SVGElement>();
        }

        /// <summary>
        /// Creates a collection holding the given elements in order.
        /// </summary>
        public SVGElementCollection(SVGElement[] elements)
            : this()
        {
            if (elements != null)
            {
                items.AddRange(elements);
            }
        }

        /// <summary>
        /// The number of elements.
        /// </summary>
        public int Count
        {
            get { return items.Count; }
        }

        /// <summary>
        /// Whether the content changed since the flag was last cleared.
        /// </summary>
        public bool IsChanged
        {
            get { return isChanged; }
            set { isChanged = value; }
        }

        /// <summary>
        /// The element at the given index.
        /// </summary>
        public SVGElement this[int index]
        {
            get { return items[index]; }
            set
            {
                items[index] = value;
                OnChanged(new SVGElement[] { value });
            }
        }

        /// <summary>
        /// Turns change notifications on or off.
        /// </summary>
        public void SetNotifyChanges(bool value)
        {
            notifyChanges = value;
        }

        /// <summary>
        /// Appends an element.
        /// </summary>
        public void Add(SVGElement element)
        {
            items.Add(element);
            OnChanged(new SVGElement[] { element });
        }

        /// <summary>
        /// Appends the elements of another collection.
        /// </summary>
        public void AddRange(SVGElementCollection elements)
        {
            if (elements != null)
            {
                AddRange(elements.ToArray());
            }
        }

        /// <summary>
        /// Appends the given elements.
        /// </summary>
        public void AddRange(SVGElement[] elements)
        {
            if (elements != null && elements.Length > 0)
            {
                items.AddRange(elements);
                OnChanged(elements);
            }
        }

        /// <summary>
        /// Inserts the elements of another collection at the given index.
        /// </summary>
        public void InsertRange(int index, SVGElementCollection elements)
        {
            if (elements != null && elements.Count > 0)
            {
                SVGElement[] array = elements.ToArray();
                items.InsertRange(index, array);
                OnChanged(array);
            }
        }

        /// <summary>
        /// Removes all elements.
        /// </summary>
        public void Clear()
        {
            SVGElement[] removed = items.ToArray();
            items.Clear();
            OnChanged(removed);
        }

        /// <summary>
        /// A shallow copy: a new collection holding the same elements.
        /// </summary>
        public SVGElementCollection Clone()
        {
            return new SVGElementCollection(items.ToArray());
        }

        /// <summary>
        /// Whether the element is in the collection.
        /// </summary>
        public bool Contains(SVGElement element)
        {
            return items.Contains(element);
        }

        /// <summary>
        /// Copies the elements into an array, starting at the given index of the array.
        /// </summary>
        public void CopyTo(SVGElement[] array, int index)
        {
            items.CopyTo(array, index);
        }

        /// <summary>
        /// The index of the element, or -1.
        /// </summary>
        public int IndexOf(SVGElement element)
        {
            return items.IndexOf(element);
        }

        /// <summary>
        /// Removes the element if it is in the collection.
        /// </summary>
        internal void Remove(SVGElement element)
        {
            if (items.Remove(element))
            {
                OnChanged(new SVGElement[] { element });
            }
        }

        /// <summary>
        /// The elements as a new array.
        /// </summary>
        public SVGElement[] ToArray()
        {
            return items.ToArray();
        }

        /// <summary>
        /// Enumerates the elements in order.
        /// </summary>
        public IEnumerator<SVGElement> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }

        private void OnChanged(SVGElement[] elements)
        {
            isChanged = true;
            if (!notifyChanges)
            {
                return;
            }
            ElementsEventArgs args = new ElementsEventArgs(elements, NotificationKind.Changed);
            if (CollectionChanged != null)
            {
                CollectionChanged(this, args);
            }
            if (ElementsChanged != null)
            {
                ElementsChanged(this, args);
            }
        }
    }
}
