using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace EldaLix.SVG.DocumentStructure
{
    public partial class SVGGElement : global::EldaLix.SVG.SVGTransformableElement, global::Drawing.IPathProvider, global::EldaLix.SVG.ContainerElement
    {
        public SVGGElement(string p0, string p1, string p2, global::EldaLix.SVG.Document.SVGDocument p3) { } // SKEL
        public const string DefaultName = "DefaultName"; // SKEL
        public GraphicsPath GPath { get; private set; } // SKEL
        internal virtual global::Elements.TextLayout SVGRenderer { get; private set; } // SKEL
        public global::EldaLix.SVG.Interface.ISVGElement ViewPortElement { get; private set; } // SKEL
        public bool m_rebuildaltGraphicspath; // SKEL
        internal virtual global::EldaLix.SVG.Interface.DataType.AttributeChangeFlags AttributeChangeTest(string attributeName) { throw new NotImplementedException("SKEL"); }
        public static RectangleF ComputeGPathBoundingBox(GraphicsPath p0) { throw new NotImplementedException("SKEL"); }
        public void InternalInsertAfter(XmlText p0, global::EldaLix.SVG.SVGElement p1) { throw new NotImplementedException("SKEL"); }
        public global::EldaLix.SVG.SVGElement InternalPrependChild(XmlLinkedNode p0) { throw new NotImplementedException("SKEL"); }
        internal virtual void SetSVGAttribute(string attributeName, string attributeValue) { throw new NotImplementedException("SKEL"); }
        public bool ValidChild(global::EldaLix.SVG.SVGElement p0) { throw new NotImplementedException("SKEL"); }
        public GraphicsPath getAdaptedGraphicsPath() { throw new NotImplementedException("SKEL"); }
    }
}
