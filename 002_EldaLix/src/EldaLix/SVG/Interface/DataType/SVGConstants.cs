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
    public partial class SVGConstants
    {
        public static string AttConnectorFrom { get; set; } // SKEL
        public static string AttConnectorTo { get; set; } // SKEL
        public static string AttId { get; set; } // SKEL
        public static string AttTransform { get; set; } // SKEL
        public static global::EldaLix.SVG.BasicShapes.EldaLixAttributes AttX1 { get; set; } // SKEL
        public static global::EldaLix.SVG.BasicShapes.EldaLixAttributes AttX2 { get; set; } // SKEL
        public static global::EldaLix.SVG.BasicShapes.EldaLixAttributes AttY1 { get; set; } // SKEL
        public static global::EldaLix.SVG.BasicShapes.EldaLixAttributes AttY2 { get; set; } // SKEL
        public static object STR_ELEMENT_BY_ID_AFTER { get; set; } // SKEL
        public static object STR_ELEMENT_BY_ID_BEFORE { get; set; } // SKEL
        public static string STR_LINE_BREAK { get; set; } // SKEL
        public static char STR_SINGLE_QUOTE { get; set; } // SKEL
        public static object STR_XML_INTRO { get; set; } // SKEL
        public static global::EldaLix.SVG.Interface.DataType.SVGConstants TagConnector { get; set; } // SKEL
        public static string TagDefs { get; set; } // SKEL
        public static string UserSelectOnlyOneGroup { get; set; } // SKEL
    }
}
