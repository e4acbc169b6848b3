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
    public partial class SVGTextContentElement : global::EldaLix.SVG.Interface.ExtendedStyleElement, global::EldaLix.SVG.Interface.ISVGElement
    {
        protected SVGTextContentElement(string prefix, string localName, string ns, global::EldaLix.SVG.Document.SVGDocument doc) : base(prefix, localName, ns, doc) { }
        public bool IsLayoutReady { get; private set; } // SKEL
        public bool KVe0101iml { get; set; } // SKEL
        public static float GetReferencedShiftBy(float p0, string p1) { throw new NotImplementedException("SKEL"); }
        public global::EldaLix.SVG.SVGElement GetTextRoot() { throw new NotImplementedException("SKEL"); }
        public void L070ENyOfx() { throw new NotImplementedException("SKEL"); }
    }
}
