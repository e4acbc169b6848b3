using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace EldaLix.SVG.Interface.DataType
{
    public static class SVGStringList
    {
        public static string[] ParseListStr(string p0, char[] p1) { throw new NotImplementedException("SKEL"); }
    }
}
