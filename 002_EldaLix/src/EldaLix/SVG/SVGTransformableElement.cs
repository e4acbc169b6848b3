using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace EldaLix.SVG
{
    public partial class SVGTransformableElement : global::EldaLix.SVG.SVGStyleable
    {
        public global::EldaLix.SVG.SVGElementCollection ChildElements { get; private set; } // SKEL
        public string Label { get; private set; } // SKEL
        public object Transform { get; private set; } // SKEL
        public global::EldaLix.SVG.ConnectionType Type { get; private set; } // SKEL
        public object GetAnchors() { throw new NotImplementedException("SKEL"); }
        public string GetAttribute(global::EldaLix.SVG.BasicShapes.EldaLixAttributes p0) { throw new NotImplementedException("SKEL"); }
        public object GetBBox() { throw new NotImplementedException("SKEL"); }
        public global::EldaLix.SVG.BasicShapes.SVGBranchElement[] GetBranches() { throw new NotImplementedException("SKEL"); }
        public object GetLocalTransform() { throw new NotImplementedException("SKEL"); }
        public object GetLocation() { throw new NotImplementedException("SKEL"); }
        public PointF GetPosition() { throw new NotImplementedException("SKEL"); }
        public Matrix GetTotalMatrix() { throw new NotImplementedException("SKEL"); }
        public Matrix GetTotalTransform() { throw new NotImplementedException("SKEL"); }
        public Matrix GetTransformMatrix() { throw new NotImplementedException("SKEL"); }
        public Matrix IbfByAaQrc() { throw new NotImplementedException("SKEL"); }
        public global::EldaLix.SVG.Text.SVGTextBlockElement MhrBrbn9vA() { throw new NotImplementedException("SKEL"); }
        public void SetAttribute(global::EldaLix.SVG.BasicShapes.EldaLixAttributes p0, string p1) { throw new NotImplementedException("SKEL"); }
        public void vCtEoRoYhf(global::EldaLix.SVG.Text.SVGTextBlockElement p0) { throw new NotImplementedException("SKEL"); }
    }
}
