using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

public static class GdiNative
{
    public static void FillPath(IntPtr p0, GraphicsPath p1) { throw new NotImplementedException("SKEL"); }
    public static void SetRasterOperation(IntPtr p0, int p1) { throw new NotImplementedException("SKEL"); }
    public static void SetRop2(IntPtr p0, int p1) { throw new NotImplementedException("SKEL"); }
}
