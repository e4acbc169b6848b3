using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace ilw19VIryIF3EQ2gqgV
{
    public static class ColorFormatter
    {
        public static string B54ygAhKB6(Color p0) { throw new NotImplementedException("SKEL"); }
        public static object ToHtml(Color p0) { throw new NotImplementedException("SKEL"); }
    }
}
