using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace ActionModel
{
    public static class ActionKind
    {
        public const global::gZe6TH147RT0buK1N08.ActionKind ExecuteProgram = global::gZe6TH147RT0buK1N08.ActionKind.ExecuteProgram; // SKEL
        public const global::gZe6TH147RT0buK1N08.ActionKind Mail = global::gZe6TH147RT0buK1N08.ActionKind.Mail; // SKEL
        public const global::gZe6TH147RT0buK1N08.ActionKind Message = global::gZe6TH147RT0buK1N08.ActionKind.Message; // SKEL
        public const global::gZe6TH147RT0buK1N08.ActionKind None = global::gZe6TH147RT0buK1N08.ActionKind.None; // SKEL
        public const global::gZe6TH147RT0buK1N08.ActionKind OpenFile = global::gZe6TH147RT0buK1N08.ActionKind.OpenFile; // SKEL
        public const global::gZe6TH147RT0buK1N08.ActionKind OpenHref = global::gZe6TH147RT0buK1N08.ActionKind.OpenHref; // SKEL
    }
}
