using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;
using System.IO;

namespace EldaLix.SVG.DocumentStructure
{
    public partial class SVGImageElement : global::EldaLix.SVG.SVGElement
    {
        public SVGImageElement(string p0, string p1, string p2, global::EldaLix.SVG.Document.SVGDocument p3) { } // SKEL
        public const string DefaultName = "DefaultName"; // SKEL
        public void EmbedImageData() { throw new NotImplementedException("SKEL"); }
        public void FlattenTransform() { throw new NotImplementedException("SKEL"); }
        public static string GetBase64Href(MemoryStream p0) { throw new NotImplementedException("SKEL"); }
    }
}
