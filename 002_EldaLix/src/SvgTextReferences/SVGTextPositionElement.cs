using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace SvgTextReferences
{
    public partial class SVGTextPositionElement : global::EldaLix.SVG.Text.SVGTextContentElement, global::EldaLix.SVG.Interface.ISVGElement
    {
        public SVGTextPositionElement(string prefix, string localName, string ns, global::EldaLix.SVG.Document.SVGDocument doc) : base(prefix, localName, ns, doc) { } // SKEL
        public global::EldaLix.SVG.Text.SVGLengthList Dx { get; private set; } // SKEL
        public global::EldaLix.SVG.Text.SVGLengthList Dy { get; private set; } // SKEL
        public global::EldaLix.SVG.Text.SVGLengthList X { get; private set; } // SKEL
        public global::EldaLix.SVG.Text.SVGLengthList Y { get; private set; } // SKEL
        public object TextChunks() { throw new NotImplementedException("SKEL"); }
    }
}
