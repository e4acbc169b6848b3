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
    public partial class SVGStyleable : global::EldaLix.SVG.SVGElement, global::ReferenceModel.RenderContext
    {
        public global::EldaLix.SVG.Text.LinkTarget GetElementLink() { throw new NotImplementedException("SKEL"); }
        public void SetAttributeValue(string p0, string p1) { throw new NotImplementedException("SKEL"); }
        public void UpdateAttribute(string p0, string p1) { throw new NotImplementedException("SKEL"); }
        public void UpdateElement() { throw new NotImplementedException("SKEL"); }
    }
}
