using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

internal partial class SelectionChangedEventArgs
{
    public global::Positioning.NodePosition NewEnd { get; private set; } // SKEL
    public global::Positioning.NodePosition NewStart { get; private set; } // SKEL
    public global::Positioning.NodePosition OldEnd { get; private set; } // SKEL
    public global::Positioning.NodePosition OldStart { get; private set; } // SKEL
}
