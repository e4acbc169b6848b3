/*
 * Carries the elements affected by a notification together with its kind; a single element is
 * wrapped in a one-element array so readers handle one or many elements the same way.
 */
using System;
using EldaLix.SVG;

namespace Events
{
    /// <summary>
    /// Provides the elements concerned by a notification and its kind.
    /// </summary>
    internal class ElementsEventArgs : System.EventArgs
    {
        private SVGElement[] elements;
        private NotificationKind kind;

        internal ElementsEventArgs(SVGElement element, NotificationKind kind)
        {
            this.elements = new SVGElement[] { element };
            this.kind = kind;
        }

        /// <summary>
        /// The caller's array reference is stored as given, so later changes to it show through
        /// Elements().
        /// </summary>
        internal ElementsEventArgs(SVGElement[] elements, NotificationKind kind)
        {
            this.elements = elements;
            this.kind = kind;
        }

        public SVGElement[] Elements()
        {
            return this.elements;
        }

        public NotificationKind Kind()
        {
            return this.kind;
        }
    }
}
