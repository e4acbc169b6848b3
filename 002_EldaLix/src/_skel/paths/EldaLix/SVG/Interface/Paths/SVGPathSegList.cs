using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace EldaLix.SVG.Interface.Paths
{
    public partial class SVGPathSegList : global::EldaLix.SVG.Interface.Paths.ISVGPathSegList
    {
        global::EldaLix.SVG.Interface.Paths.ISVGPathSeg global::EldaLix.SVG.Interface.Paths.ISVGPathSegList.PreviousSibling(global::EldaLix.SVG.Interface.Paths.SVGPathSeg p0) { throw new NotImplementedException("SKEL"); }
        public SVGPathSegList(string p0) { } // SKEL
        public int NumberOfItems { get; private set; } // SKEL
        public string PathString { get; private set; } // SKEL
        public void AppendItem(global::EldaLix.SVG.Interface.Paths.SVGPathSeg p0) { throw new NotImplementedException("SKEL"); }
        public void Clear() { throw new NotImplementedException("SKEL"); }
        public bool Contains(global::EldaLix.SVG.Interface.Paths.SVGPathSeg p0) { throw new NotImplementedException("SKEL"); }
        public PointF[] GetAnchors() { throw new NotImplementedException("SKEL"); }
        public GraphicsPath GetGDIPath() { throw new NotImplementedException("SKEL"); }
        public global::EldaLix.SVG.Interface.Paths.SVGPathSeg GetItem(int p0) { throw new NotImplementedException("SKEL"); }
        public global::EldaLix.SVG.Interface.Paths.SVGPathSeg GetRelativeClosePathSeg(global::EldaLix.SVG.Interface.Paths.SVGPathSeg p0) { throw new NotImplementedException("SKEL"); }
        public global::EldaLix.SVG.Interface.Paths.SVGPathSegMove GetRelativeStartPathSeg(global::EldaLix.SVG.Interface.Paths.SVGPathSeg p0) { throw new NotImplementedException("SKEL"); }
        public int IndexOf(global::EldaLix.SVG.Interface.Paths.ISVGPathSeg p0) { throw new NotImplementedException("SKEL"); }
        public void InsertItemBefore(global::EldaLix.SVG.Interface.Paths.SVGPathSeg p0, int p1) { throw new NotImplementedException("SKEL"); }
        public global::EldaLix.SVG.Interface.Paths.ISVGPathSeg NextSibling(global::EldaLix.SVG.Interface.Paths.ISVGPathSeg p0) { throw new NotImplementedException("SKEL"); }
        public global::EldaLix.SVG.Interface.Paths.ISVGPathSeg PreviousSibling(global::EldaLix.SVG.Interface.Paths.ISVGPathSeg p0) { throw new NotImplementedException("SKEL"); }
        public void RemoveItem(int p0) { throw new NotImplementedException("SKEL"); }
        public void ReplaceItem(global::EldaLix.SVG.Interface.Paths.SVGPathSeg p0, int p1) { throw new NotImplementedException("SKEL"); }
    }
}
