using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace EldaLix.Forms.Property
{
    public partial class CustomPropertyDescriptor
    {
        public object EpxSbsLGNl() { throw new NotImplementedException("SKEL"); }
        public void T8BSHCGTHI(object p0) { throw new NotImplementedException("SKEL"); }
    }
}
