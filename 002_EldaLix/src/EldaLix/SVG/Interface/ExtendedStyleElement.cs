using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace EldaLix.SVG.Interface
{
    public abstract partial class ExtendedStyleElement : global::EldaLix.SVG.SVGTransformableElement
    {
        protected ExtendedStyleElement(string prefix, string localName, string ns, global::EldaLix.SVG.Document.SVGDocument doc) : base(prefix, localName, ns, doc) { }
        public virtual void UpdateText() { throw new NotImplementedException("SKEL"); }
    }
}
