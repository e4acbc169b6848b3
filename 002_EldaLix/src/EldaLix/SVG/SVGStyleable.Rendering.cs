using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace EldaLix.SVG
{
    public partial class SVGStyleable
    {
        internal global::App.Session.SessionState StyleContainer { get; private set; } // SKEL
        public bool attributesLoaded; // SKEL
        public object GetPresentationValues() { throw new NotImplementedException("SKEL"); }
        public int GetUpdateState() { throw new NotImplementedException("SKEL"); }
    }
}
