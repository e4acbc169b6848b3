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
    public partial class SVGTextBlockElement : global::EldaLix.SVG.Interface.ExtendedStyleElement, global::Drawing.IPathProvider
    {
        public SVGTextBlockElement(string prefix, string localName, string ns, global::EldaLix.SVG.Document.SVGDocument doc) : base(prefix, localName, ns, doc) { }
        public const string DefaultName = "textblock";
        public GraphicsPath GPath { get; private set; } // SKEL
        public object Height { get; private set; } // SKEL
        public bool Selected { get; set; } // SKEL
        public object Width { get; private set; } // SKEL
        public object X { get; private set; } // SKEL
        public object Y { get; private set; } // SKEL
        public Matrix GetTransformIncludingViewbox() { throw new NotImplementedException("SKEL"); }
        public bool IsInDocument() { throw new NotImplementedException("SKEL"); }
    }
}
