using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace EldaLix.SVG.ClipAndMask
{
    public partial class SVGMarkerElement : global::EldaLix.SVG.SVGElement
    {
        public SVGMarkerElement(string p0, string p1, string p2, global::EldaLix.SVG.Document.SVGDocument p3) { } // SKEL
        public object ChildElements { get; private set; } // SKEL
        public const string DefaultName = "DefaultName"; // SKEL
        public bool FillShadow { get; private set; } // SKEL
        public object MarkerPath { get; private set; } // SKEL
        public Matrix MarkerTransform { get; private set; } // SKEL
        internal void DrawEndMarker(Graphics p0, GraphicsPath p1, global::Rendering.RenderContext p2) { throw new NotImplementedException("SKEL"); }
        internal void DrawStartMarker(Graphics p0, GraphicsPath p1, global::Rendering.RenderContext p2) { throw new NotImplementedException("SKEL"); }
    }
}
