using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace EldaLix.Forms.Property
{
    public partial class CustomPropertyItem
    {
        public global::EldaLix.Forms.Property.CustomPropertyItem CreateFor(global::EldaLix.SVG.SVGElement p0) { throw new NotImplementedException("SKEL"); }
        public bool IsMatch(global::EldaLix.SVG.SVGElement p0) { throw new NotImplementedException("SKEL"); }
    }
}
