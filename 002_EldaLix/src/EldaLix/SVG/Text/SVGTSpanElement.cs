using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace EldaLix.SVG.Text
{
    public partial class SVGTSpanElement : global::EldaLix.SVG.SVGElement
    {
        public SVGTSpanElement(string p0, string p1, string p2, global::EldaLix.SVG.Document.SVGDocument p3) { } // SKEL
        public const string DefaultName = "DefaultName"; // SKEL
        public object Dx { get; private set; } // SKEL
        public object Dy { get; private set; } // SKEL
        public void AppendChildNode(XmlText p0) { throw new NotImplementedException("SKEL"); }
        public void SetAttributeValue(string p0, string p1) { throw new NotImplementedException("SKEL"); }
    }
}
