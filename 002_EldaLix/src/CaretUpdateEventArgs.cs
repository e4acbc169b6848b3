using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

public partial class CaretUpdateEventArgs
{
    internal global::SvgTextEditing.SvgTextLayout NewLayout() { throw new NotImplementedException("SKEL"); }
    public int NewOffset() { throw new NotImplementedException("SKEL"); }
    internal global::SvgTextEditing.SvgTextLayout OldLayout() { throw new NotImplementedException("SKEL"); }
    public int OldOffset() { throw new NotImplementedException("SKEL"); }
}
