using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace EldaLix.SVG.Document
{
    public static class DocumentFactory
    {
        public static global::EldaLix.SVG.Document.SVGDocument Create(string p0) { throw new NotImplementedException("SKEL"); }
        public static object CreateDocument() { throw new NotImplementedException("SKEL"); }
        public static global::EldaLix.SVG.Document.SVGDocument CreateFromFile(string p0) { throw new NotImplementedException("SKEL"); }
        public static global::EldaLix.SVG.Document.SVGDocument CreateFromString(string p0) { throw new NotImplementedException("SKEL"); }
        public static string CreateUniqueId(global::EldaLix.SVG.SVGElement p0, string p1, global::EldaLix.SVG.SVGElement p2) { throw new NotImplementedException("SKEL"); }
        public static global::EldaLix.SVG.Document.SVGDocument Load(string p0) { throw new NotImplementedException("SKEL"); }
    }
}
