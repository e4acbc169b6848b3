using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace EldaLix.SVG.DataType
{
    public partial class SVGPointList
    {
        public SVGPointList(global::EldaLix.SVG.DataType.SVGPoint[] p0) { } // SKEL
        public int NumberOfItems { get; private set; } // SKEL
        public void AppendItem(global::EldaLix.SVG.DataType.SVGPoint p0) { throw new NotImplementedException("SKEL"); }
        public void Clear() { throw new NotImplementedException("SKEL"); }
        public PointF[] GetGDIPoints() { throw new NotImplementedException("SKEL"); }
        public global::EldaLix.SVG.DataType.SVGPoint GetItem(int p0) { throw new NotImplementedException("SKEL"); }
        public global::EldaLix.SVG.DataType.SVGPoint[] GetPoints() { throw new NotImplementedException("SKEL"); }
        public static string GetPointsString(PointF[] p0) { throw new NotImplementedException("SKEL"); }
        public void InsertItemBefore(global::EldaLix.SVG.DataType.SVGPoint p0, int p1) { throw new NotImplementedException("SKEL"); }
        public void RemoveItem(int p0) { throw new NotImplementedException("SKEL"); }
        public void ReplaceItem(global::EldaLix.SVG.DataType.SVGPoint p0, int p1) { throw new NotImplementedException("SKEL"); }
    }
}
