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
    public partial class XPathRule
    {
        public static string PatternSource { get; set; } // SKEL
        public static object QualifiedPrefix { get; set; } // SKEL
        public static global::XPathRules.XPathRule Parse(ref string p0, global::Templating.ParseContext p1) { throw new NotImplementedException("SKEL"); }
        // UNPARSED: EldaLix.Forms.Operator
        // UNPARSED: EldaLix.Forms.VectorControl
        // UNPARSED: EldaLix.SVG.BasicShapes.SVGRectElement
        // UNPARSED: EldaLix.SVG.BasicShapes.SVGRectElement
        // UNPARSED: EldaLix.SVG.SVGElement
        // UNPARSED: EldaLix.SVG.SVGTransformableElement
        // UNPARSED: System.Single
    }
}
