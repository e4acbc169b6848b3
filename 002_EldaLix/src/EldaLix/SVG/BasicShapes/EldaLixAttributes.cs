using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace EldaLix.SVG.BasicShapes
{
    public partial class EldaLixAttributes
    {
        public static string AP3GROUP { get; set; } // SKEL
        public static string APFGROUP { get; set; } // SKEL
        public static string APSymbolID { get; set; } // SKEL
        public static string IDAttribute { get; set; } // SKEL
        public static object SPECIFIC_CONNECTOR_CONNECTOR_POINT_DESIGNATOR { get; set; } // SKEL
        public static global::EldaLix.SVG.BasicShapes.EldaLixAttributes SourceObjectIDAttribute { get; set; } // SKEL
        public static string SymbolAppendModeAttribute { get; set; } // SKEL
        public static string SymbolConnectionXAttribute { get; set; } // SKEL
        public static string SymbolConnectionYAttribute { get; set; } // SKEL
        public static string SymbolOffsetAttribute { get; set; } // SKEL
        public static global::EldaLix.SVG.BasicShapes.EldaLixAttributes TargetObjectIDAttribute { get; set; } // SKEL
        public static string XLinkNamespace { get; set; } // SKEL
        public static global::EldaLix.SVG.BasicShapes.EldaLixAttributes x1Attribute; // SKEL
        public static global::EldaLix.SVG.BasicShapes.EldaLixAttributes x2Attribute; // SKEL
        public static global::EldaLix.SVG.BasicShapes.EldaLixAttributes y1Attribute; // SKEL
        public static global::EldaLix.SVG.BasicShapes.EldaLixAttributes y2Attribute; // SKEL
    }
}
