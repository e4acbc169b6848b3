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
    public partial class SVGTextElement : global::EldaLix.SVG.Text.SVGTextContentElement, global::EldaLix.SVG.Interface.ISVGElement
    {
        public SVGTextElement(string prefix, string localName, string ns, global::EldaLix.SVG.Document.SVGDocument doc) : base(prefix, localName, ns, doc) { }
        public bool AutoUpdate { get; set; } // SKEL
        public const string DefaultName = "text";
        public global::EldaLix.SVG.Text.SVGLengthList Dx { get; private set; } // SKEL
        public global::EldaLix.SVG.Text.SVGLengthList Dy { get; private set; } // SKEL
        public bool InEdit { get; set; } // SKEL
        public object L6j0qdwblH { get; set; } // SKEL
        public bool RenderEnabled { get; set; } // SKEL
        public bool ShowSelection { get; set; } // SKEL
        public global::EldaLix.SVG.Text.SVGLengthList X { get; private set; } // SKEL
        public global::EldaLix.SVG.Text.SVGLengthList Y { get; private set; } // SKEL
        public global::EldaLix.SVG.DataType.SVGRect GetExtentOfChar(int p0) { throw new NotImplementedException("SKEL"); }
        public object GetFontStyle() { throw new NotImplementedException("SKEL"); }
        internal global::SvgTextEditing.SvgTextLayout GetLayoutAtChar(ref int p0) { throw new NotImplementedException("SKEL"); }
        internal List<global::SvgTextEditing.SvgTextLayout> GetLayouts() { throw new NotImplementedException("SKEL"); }
        internal int HitTest(global::EldaLix.SVG.DataType.SVGPoint p0, ref global::SvgTextEditing.SvgTextLayout p1) { throw new NotImplementedException("SKEL"); }
        internal void InsertLayout(int p0, global::SvgTextEditing.SvgTextLayout p1) { throw new NotImplementedException("SKEL"); }
        internal List<global::SvgTextEditing.SvgTextLayout> Lines() { throw new NotImplementedException("SKEL"); }
        internal void RemoveLayout(global::SvgTextEditing.SvgTextLayout p0) { throw new NotImplementedException("SKEL"); }
        public object TextChunks() { throw new NotImplementedException("SKEL"); }
        public void eaV3UqKwIU(string p0, string p1, string p2) { throw new NotImplementedException("SKEL"); }
        public void vCtEoRoYhf(XmlLinkedNode p0) { throw new NotImplementedException("SKEL"); }
    }
}
