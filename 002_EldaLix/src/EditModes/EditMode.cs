using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Xml;

namespace EditModes
{
    public enum EditMode
    {
        BendSegment,
        CloseSubpath,
        ConvertNode,
        COPY,
        DeleteNode,
        Draw,
        Idle,
        InsertNode,
        Locked,
        Marquee,
        MOVE,
        MoveEndNode,
        MoveHandle,
        None,
        PointCreation,
        PointDrag,
        PointInsert,
        PointRemove,
        PointSelect,
        RESHAPE,
        SegmentDrag,
        SELECT,
        SelectNodes,
        Sketch
    }
}
