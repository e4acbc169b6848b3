using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace EldaLix.SVG.Document
{
    public partial class ElementImporter
    {
        public ElementImporter() { } // SKEL
        public int Count { get; private set; } // SKEL
        public void AddItem(global::EldaLix.Forms.Property.CustomPropertyItem p0) { throw new NotImplementedException("SKEL"); }
        public global::EldaLix.SVG.Document.ElementImporter.PropertyEnumerator GetPropertyEnumerator() { throw new NotImplementedException("SKEL"); }
        public partial class PropertyEnumerator
        {
            public global::EldaLix.Forms.Property.CustomPropertyItem CurrentItem() { throw new NotImplementedException("SKEL"); }
            public bool MoveNext() { throw new NotImplementedException("SKEL"); }
        }
    }
}
