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
    public partial class SVGTSpanElement : global::EldaLix.SVG.Text.SVGTextContentElement
    {
        public SVGTSpanElement(string prefix, string localName, string ns, global::EldaLix.SVG.Document.SVGDocument doc) : base(prefix, localName, ns, doc) { }
        public const string DefaultName = "tspan";
        public object Dx { get; private set; } // SKEL
        public object Dy { get; private set; } // SKEL
        public void AppendChildNode(XmlText p0) { throw new NotImplementedException("SKEL"); }
        public void SetAttributeValue(string p0, string p1) { throw new NotImplementedException("SKEL"); }
    }
}
