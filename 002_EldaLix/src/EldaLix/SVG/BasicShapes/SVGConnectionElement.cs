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
    public partial class SVGConnectionElement : global::EldaLix.SVG.BasicShapes.SVGBranchElement
    {
        public SVGConnectionElement(string prefix, string localName, string ns, global::EldaLix.SVG.Document.SVGDocument doc) : base(prefix, localName, ns, doc) { }
        public new const string DefaultName = "connection";
        public const string DefaultName_Next = "connector";
        public global::EldaLix.SVG.SVGTransformableElement StartElement { get; private set; } // SKEL
        public object X1 { get; private set; } // SKEL
        public object X2 { get; private set; } // SKEL
        public object Y1 { get; private set; } // SKEL
        public object Y2 { get; private set; } // SKEL
        public void TransformConnection(Matrix p0) { throw new NotImplementedException("SKEL"); }
        public void TransformEndpoints(Matrix p0) { throw new NotImplementedException("SKEL"); }
        internal void q7d2G5uht7(float p0, float p1, global::Drawing.IPathProvider p2, int p3, global::Drawing.IPathProvider p4, int p5) { throw new NotImplementedException("SKEL"); }
    }
}
