using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace UICursors
{
    public static class CursorCatalog
    {
        public static Cursor CloseSubpathCursor { get; set; } // SKEL
        public static Cursor CustomCursor02 { get; set; } // SKEL
        public static Cursor CustomCursor03 { get; set; } // SKEL
        public static Cursor CustomCursor04 { get; set; } // SKEL
        public static Cursor CustomCursor05 { get; set; } // SKEL
        public static Cursor CustomCursor06 { get; set; } // SKEL
        public static Cursor CustomCursor07 { get; set; } // SKEL
        public static Cursor CustomCursor08 { get; set; } // SKEL
        public static Cursor CustomCursor10 { get; set; } // SKEL
        public static Cursor CustomCursor11 { get; set; } // SKEL
        public static Cursor CustomCursor12 { get; set; } // SKEL
        public static Cursor CustomCursor13 { get; set; } // SKEL
        public static Cursor CustomCursor16 { get; set; } // SKEL
        public static Cursor CustomCursor18 { get; set; } // SKEL
        public static Cursor CustomCursor19 { get; set; } // SKEL
        public static Cursor CustomCursor23 { get; set; } // SKEL
        public static Cursor CustomCursor24 { get; set; } // SKEL
        public static Cursor CustomCursor25 { get; set; } // SKEL
        public static Cursor CustomCursor26 { get; set; } // SKEL
        public static Cursor CustomCursor27 { get; set; } // SKEL
        public static Cursor CustomCursor35 { get; set; } // SKEL
        public static Cursor CustomCursor36 { get; set; } // SKEL
        public static Cursor CustomCursor37 { get; set; } // SKEL
        public static Cursor CustomCursor38 { get; set; } // SKEL
        public static Cursor CustomCursor39 { get; set; } // SKEL
        public static Cursor CustomCursor40 { get; set; } // SKEL
        public static Cursor CustomCursor41 { get; set; } // SKEL
        public static Cursor CustomCursor42 { get; set; } // SKEL
        public static Cursor FallbackCursor { get; set; } // SKEL
        public static Cursor SizeNESWCursor { get; set; } // SKEL
        public static Cursor SizeNSCursor { get; set; } // SKEL
        public static Cursor SizeNWSECursor { get; set; } // SKEL
        public static Cursor SizeWECursor { get; set; } // SKEL
        public static Cursor TextCursor { get; set; } // SKEL
    }
}
