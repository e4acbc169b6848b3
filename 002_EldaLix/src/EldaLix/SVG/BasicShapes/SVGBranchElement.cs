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
    public partial class SVGBranchElement : global::EldaLix.SVG.SVGTransformableElement
    {
        public SVGBranchElement(string prefix, string localName, string ns, global::EldaLix.SVG.Document.SVGDocument doc) : base(prefix, localName, ns, doc) { }
        public const string DefaultName = "branch";
        public global::EldaLix.SVG.SVGTransformableElement EndElement { get; private set; } // SKEL
        public global::EldaLix.SVG.SVGTransformableElement OwnerConnection { get; private set; } // SKEL
        public static void F8DqkRW5qb(GraphicsPath p0, object p1, PointF p2, PointF p3, global::EldaLix.SVG.ConnectionType p4, global::EldaLix.SVG.SVGTransformableElement p5, global::EldaLix.SVG.SVGTransformableElement p6, int p7, int p8, object p9) { throw new NotImplementedException("SKEL"); }
        public bool GetUpdatePath(GraphicsPath p0, ref int p1, PointF p2, global::EldaLix.SVG.SVGTransformableElement p3, int p4) { throw new NotImplementedException("SKEL"); }
        public void ResetConnectElement(bool p0) { throw new NotImplementedException("SKEL"); }
        internal void UpdateConnect(int p0, PointF p1, global::Drawing.IPathProvider p2, int p3) { throw new NotImplementedException("SKEL"); }
        public bool VDm1BgoSHM() { throw new NotImplementedException("SKEL"); }
        public GraphicsPath X6H1wM0MmI() { throw new NotImplementedException("SKEL"); }
    }
}
