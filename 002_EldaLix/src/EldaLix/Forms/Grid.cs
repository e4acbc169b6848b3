/*
 * Holds grid display settings as a serializable value: visibility, cell size, colour, border flag
 * and line style. Designers edit it through its own type converter and a named UITypeEditor, and
 * value equality compares all five settings.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms;
namespace EldaLix.Forms;


[Serializable]
[ComVisible(true)]
[TypeConverter(typeof(Converters.GridTypeConverter))]
[Editor("OZFpbNIiDvZQxgpFxOq.O7FbVGIo8rga4WFweXa", typeof(UITypeEditor))]
public struct Grid
{

    private bool _visible;


    private int _size;


    private Color _color;


    private GridType _gridType;


    private bool _drawBorder;

    public bool Visible
    {
        get
        {
            return _visible;
        }
        set
        {
            _visible = value;
        }
    }

    public bool DrawBorder
    {
        get
        {
            return _drawBorder;
        }
        set
        {
            _drawBorder = value;
        }
    }

    public GridType GridType
    {
        get
        {
            return _gridType;
        }
        set
        {
            _gridType = value;
        }
    }

    public int Size
    {
        get
        {
            return _size;
        }
        set
        {
            _size = value;
        }
    }

    public Color Color
    {
        get
        {
            return _color;
        }
        set
        {
            _color = value;
        }
    }

    /// <summary>
    /// When gridType is omitted it is GridType.Line. The size is stored as given, with no range
    /// check here or in the Size setter.
    /// </summary>
    public Grid(bool visible, int size, Color color, bool drawBorder, GridType gridType = GridType.Line)
    {
        _size = size;
        _color = color;
        _visible = visible;
        _drawBorder = drawBorder;
        _gridType = gridType;
    }

    /// <summary>
    /// Equal only when all five fields match. Color's == also compares how a colour was made, so a
    /// named colour and the same ARGB built with FromArgb are not equal.
    /// </summary>
    public static bool operator ==(Grid grid1, Grid grid2)
    {
        if (grid1.Visible == grid2.Visible && grid1.Color == grid2.Color && grid1.Size == grid2.Size && grid1.DrawBorder == grid2.DrawBorder)
        {
            return grid1.GridType == grid2.GridType;
        }
        return false;
    }

    /// <summary>
    /// Matches == exactly: it is true as soon as any of the five fields differs.
    /// </summary>
    public static bool operator !=(Grid grid1, Grid grid2)
    {
        if (grid1.Visible == grid2.Visible && grid1.Color == grid2.Color && grid1.Size == grid2.Size && grid1.DrawBorder == grid2.DrawBorder)
        {
            return !(grid1.GridType == grid2.GridType);
        }
        return true;
    }

    /// <summary>
    /// Uses ValueType's default hash.
    /// </summary>
    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    /// <summary>
    /// Any argument that is not a Grid, including null, gives false; otherwise the result comes
    /// from ==.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj is Grid)
        {
            return this == (Grid)obj;
        }
        return false;
    }

}
