using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace EldaLix.SVG.BasicShapes
{
    public partial class SVGRectElement : global::EldaLix.SVG.SVGElement
    {
        public SVGRectElement(string p0, string p1, string p2, global::EldaLix.SVG.Document.SVGDocument p3) { } // SKEL
        public const string DefaultName = "DefaultName"; // SKEL
        public float Height { get; set; } // SKEL
        public float Y { get; set; } // SKEL
        public void SetAttribute(string p0, object p1, string p2) { throw new NotImplementedException("SKEL"); }
    }
}
