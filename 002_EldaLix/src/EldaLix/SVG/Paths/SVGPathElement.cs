using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace EldaLix.SVG.Paths
{
    public partial class SVGPathElement : global::EldaLix.SVG.SVGTransformableElement, global::EldaLix.SVG.Interface.ISVGPathSegListElement
    {
        public SVGPathElement(string p0, string p1, string p2, global::EldaLix.SVG.Document.SVGDocument p3) { } // SKEL
        public const string DefaultName = "DefaultName"; // SKEL
        public object PathData { get; private set; } // SKEL
        public object PathSegList { get; private set; } // SKEL
        public object SVGPathSegList { get; private set; } // SKEL
        public static string GetPathString(GraphicsPath p0) { throw new NotImplementedException("SKEL"); }
        public void InternalSetAttribute(string p0, object p1) { throw new NotImplementedException("SKEL"); }
        public void SetSvgAttribute(string p0, object p1) { throw new NotImplementedException("SKEL"); }
        public void TransformPath(Matrix p0) { throw new NotImplementedException("SKEL"); }
        public void TransformSegments(Matrix p0) { throw new NotImplementedException("SKEL"); }
    }
}
