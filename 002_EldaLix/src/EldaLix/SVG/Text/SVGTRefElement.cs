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
    public partial class SVGTRefElement : global::EldaLix.SVG.Text.SVGTextContentElement
    {
        public SVGTRefElement(string prefix, string localName, string ns, global::EldaLix.SVG.Document.SVGDocument doc) : base(prefix, localName, ns, doc) { }
        public const string DefaultName = "tref";
    }
}
