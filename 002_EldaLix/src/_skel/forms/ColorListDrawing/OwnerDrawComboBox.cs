using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace ColorListDrawing
{
    public partial class OwnerDrawComboBox
    {
        public int ItemHeight { get; set; } // SKEL
        public object Items { get; private set; } // SKEL
        public int SelectedIndex { get; private set; } // SKEL
    }
}
