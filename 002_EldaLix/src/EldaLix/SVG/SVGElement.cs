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
    public partial class SVGElement : XmlElement
    {
        public SVGElement(string p0, string p1, string p2, global::EldaLix.SVG.Document.SVGDocument p3) { } // SKEL
        public const string DefaultName = "DefaultName"; // SKEL
        public global::EldaLix.SVG.SVGElement FirstChildElement { get; private set; } // SKEL
        public string ID { get; private set; } // SKEL
        public virtual string InnerText { get; set; } // SKEL
        public virtual string InnerXml { get; set; } // SKEL
        public bool IsActive { get; private set; } // SKEL
        public global::EldaLix.SVG.SVGElement NextElement { get; private set; } // SKEL
        public new global::EldaLix.SVG.Document.SVGDocument OwnerDocument { get; private set; } // SKEL
        public global::EldaLix.SVG.SVGElement ParentElement { get; private set; } // SKEL
        public XmlNode PreviousElement { get; private set; } // SKEL
        public bool Tag { get; set; } // SKEL
        public static bool AThEpAcMyj(global::EldaLix.SVG.SVGElement p0, string p1, string p2, string p3, ArrayList p4, Graphics p5) { throw new NotImplementedException("SKEL"); }
        public global::EldaLix.SVG.Text.SVGTSpanElement AppendChildNode(XmlLinkedNode p0) { throw new NotImplementedException("SKEL"); }
        internal void ApplyTo(global::EldaLix.SVG.SVGStyleable p0, global::Headers.Parsing.ValueCollection p1) { throw new NotImplementedException("SKEL"); }
        public global::EldaLix.SVG.Text.SVGTSpanElement InsertChildBefore(global::EldaLix.SVG.Text.SVGTSpanElement p0, XmlNode p1) { throw new NotImplementedException("SKEL"); }
        public void InsertChildNodeAfter(XmlText p0, global::EldaLix.SVG.SVGElement p1) { throw new NotImplementedException("SKEL"); }
        public XmlNode InternalAppendChild(XmlLinkedNode p0) { throw new NotImplementedException("SKEL"); }
        public void InternalInsertBefore(global::EldaLix.SVG.SVGElement p0, global::EldaLix.SVG.SVGTransformableElement p1) { throw new NotImplementedException("SKEL"); }
        public void InternalPrependChild(global::EldaLix.SVG.SVGElement p0) { throw new NotImplementedException("SKEL"); }
        public void InternalRemoveAttribute(string p0) { throw new NotImplementedException("SKEL"); }
        public void InternalSetAttribute(string p0, string p1) { throw new NotImplementedException("SKEL"); }
        public void InternalSetAttributeNS(string p0, string p1, string p2) { throw new NotImplementedException("SKEL"); }
        public void OnAttributeValueChanged(string p0, string p1) { throw new NotImplementedException("SKEL"); }
        public global::EldaLix.SVG.SVGElement PrependChild(global::EldaLix.SVG.SVGElement p0) { throw new NotImplementedException("SKEL"); }
        public void PrependChildNode(XmlLinkedNode p0) { throw new NotImplementedException("SKEL"); }
        public void RemoveChild(global::EldaLix.SVG.SVGElement p0) { throw new NotImplementedException("SKEL"); }
        public void RemoveChildNode(XmlNode p0) { throw new NotImplementedException("SKEL"); }
        public void RemoveSvgAttribute(string p0) { throw new NotImplementedException("SKEL"); }
        public void ReplaceChildElement(global::EldaLix.SVG.SVGElement p0, global::EldaLix.SVG.BasicShapes.SVGConnectionElement p1) { throw new NotImplementedException("SKEL"); }
        public void SetSvgAttribute(string p0, string p1) { throw new NotImplementedException("SKEL"); }
        public void Wp4E8p2Zme(XmlNode p0, XmlNode p1) { throw new NotImplementedException("SKEL"); }
        public void YcGEi78MEo(global::EldaLix.SVG.SVGElement p0) { throw new NotImplementedException("SKEL"); }
        public void kp2Eb0VO4P(string p0, string p1) { throw new NotImplementedException("SKEL"); }
        public void lt8EHOcgZh(XmlNode p0, XmlNode p1) { throw new NotImplementedException("SKEL"); }
        public void mFs3v4Rhce(string p0) { throw new NotImplementedException("SKEL"); }
        public global::EldaLix.SVG.SVGElement vCtEoRoYhf(XmlNode p0) { throw new NotImplementedException("SKEL"); }
    }
}
