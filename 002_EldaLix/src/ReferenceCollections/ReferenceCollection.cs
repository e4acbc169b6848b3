/*
 * Keeps an ordered list of stylesheet references alongside a Hashtable from LinkElement to the
 * reference built from it. Through that map, GetOrAddReference returns the same reference for a
 * link already in the map instead of creating a second one. References created by location through
 * AddReference never enter the map, so RemoveReference(link) can remove only link-based entries.
 * ReferenceEnumerator wraps the list's enumerator and adds typed Advance, Restart and
 * CurrentReference members.
 */
namespace ReferenceCollections
{
    using ReferenceKeys;
    using ReferenceModel;
    using StylesheetParsing;
    using System;
    using System.Collections;

    internal class ReferenceCollection : CollectionBase, IReferenceList
    {
        /// <summary>
        /// Keys are LinkElement objects compared through their Equals and GetHashCode. Each value
        /// is a reference that GetOrAddReference also added to the list.
        /// </summary>
        private Hashtable referencesByLink;

        public ReferenceCollection()
        {
            this.referencesByLink = new Hashtable();
        }

        public IReference this[int index]
        {
            get
            {
                return (IReference) base.List[index];
            }
            set
            {
                base.List[index] = value;
            }
        }

        public IReference AddReference(Uri location, string title, string media)
        {
            // The constructor takes media before title, the reverse of this method's parameter
            // order.
            IReference reference = new ParsedStylesheetReference(location, media, title);
            base.List.Add(reference);
            return reference;
        }

        public IReference GetOrAddReference(LinkElement link)
        {
            // The lookup runs first because Hashtable.Add throws on a duplicate key. It also keeps
            // a second call for the same link from adding another list entry.
            if (this.referencesByLink.ContainsKey(link))
            {
                return (IReference) this.referencesByLink[link];
            }
            ParsedStylesheetReference reference = new ParsedStylesheetReference(link);
            base.List.Add(reference);
            this.referencesByLink.Add(link, reference);
            return reference;
        }

        public bool ContainsReference(IReference reference)
        {
            return base.List.Contains(reference);
        }

        public void CopyReferencesTo(IReference[] array, int index)
        {
            base.List.CopyTo(array, index);
        }

        public int IndexOfReference(IReference reference)
        {
            return base.List.IndexOf(reference);
        }

        public void RemoveReferenceAt(int index)
        {
            // An out-of-range index is silently ignored rather than throwing.
            if ((index >= 0) && (index < base.List.Count))
            {
                base.List.RemoveAt(index);
            }
        }

        public void RemoveReference(LinkElement link)
        {
            if (this.referencesByLink.ContainsKey(link))
            {
                IReference reference = (IReference) this.referencesByLink[link];
                // List.Remove drops the first entry equal to the mapped reference, and the map
                // entry is cleared after it.
                base.List.Remove(reference);
                this.referencesByLink.Remove(link);
            }
        }

        public ReferenceEnumerator GetReferenceEnumerator()
        {
            return new ReferenceEnumerator(this);
        }

        /// <summary>
        /// Advance and Restart behave exactly like MoveNext and Reset, so callers can use either
        /// the typed members or the IEnumerator ones. Changing the collection during enumeration
        /// invalidates the underlying ArrayList enumerator, and the next advance throws
        /// InvalidOperationException.
        /// </summary>
        internal class ReferenceEnumerator : IEnumerator
        {
            private IEnumerator enumerator;
            private IEnumerable source;

            public ReferenceEnumerator(ReferenceCollection collection)
            {
                this.source = collection;
                this.enumerator = this.source.GetEnumerator();
            }

            /// <summary>
            /// Valid only after Advance has returned true. The cast throws InvalidCastException if
            /// a list entry is not an IReference.
            /// </summary>
            public IReference CurrentReference()
            {
                return (IReference) this.enumerator.Current;
            }

            object IEnumerator.Current
            {
                get
                {
                    return this.enumerator.Current;
                }
            }

            public bool Advance()
            {
                return this.enumerator.MoveNext();
            }

            bool IEnumerator.MoveNext()
            {
                return this.enumerator.MoveNext();
            }

            public void Restart()
            {
                this.enumerator.Reset();
            }

            void IEnumerator.Reset()
            {
                this.enumerator.Reset();
            }
        }
    }
}
