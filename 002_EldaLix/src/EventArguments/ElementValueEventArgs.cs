/*
 * Carries a name, a value and an optional target element as event data; the two-argument
 * constructor leaves Element null.
 */
using System;

namespace EventArguments
{
    using EldaLix.SVG;

    internal class ElementValueEventArgs : EventArgs
    {
        internal string Name;
        internal string Value;
        internal SVGElement Element;


        internal ElementValueEventArgs(string key, string value, SVGElement target)
        {
            this.Name = string.Empty;
            this.Value = string.Empty;

            this.Name = key;
            this.Value = value;
            Element = target;
        }

        public ElementValueEventArgs(string key, string value)
            : this (key, value, null)
            {
        }
    }
}
