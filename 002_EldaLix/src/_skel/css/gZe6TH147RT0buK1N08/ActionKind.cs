using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace gZe6TH147RT0buK1N08
{
    public enum ActionKind
    {
        None, Message, Mail, ExecuteProgram, OpenFile, OpenHref
    }
}
