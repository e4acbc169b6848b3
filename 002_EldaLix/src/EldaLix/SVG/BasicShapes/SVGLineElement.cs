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
    public partial class SVGLineElement : global::EldaLix.SVG.SVGTransformableElement, global::Drawing.IPathProvider
    {
        public SVGLineElement(string p0, string p1, string p2, global::EldaLix.SVG.Document.SVGDocument p3) { } // SKEL
        public const string DefaultName = "DefaultName"; // SKEL
        public GraphicsPath GPath { get; private set; } // SKEL
        public object X1 { get; private set; } // SKEL
        public object X2 { get; private set; } // SKEL
        public object Y1 { get; private set; } // SKEL
        public object Y2 { get; private set; } // SKEL
    }
}
