using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace XPathRules
{
    public static class ValueParser
    {
        public static CollectionItem Parse(ref string p0, global::Templating.ParseContext p1) { throw new NotImplementedException("SKEL"); }
    }
}
