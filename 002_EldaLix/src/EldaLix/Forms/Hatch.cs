/*
 * Describes a hatched fill made of a back colour, a fore colour and an SVG hatch style. Only code
 * in this assembly can read or change the style, through GetStyle and SetStyle.
 */
using EldaLix.SVG;
using System.Drawing;
namespace EldaLix.Forms;


public struct Hatch
{

    private Color _backColor;


    private EldaLix.SVG.HatchStyle _style;


    private Color _foreColor;

    /// <summary>
    /// This constructor is internal, so code outside the assembly gets only the default value: both
    /// colours are Color.Empty and the style is 0.
    /// </summary>
    internal Hatch(Color backcolor, EldaLix.SVG.HatchStyle style, Color forecolor)
    {
        _backColor = backcolor;
        _style = style;
        _foreColor = forecolor;
    }

    public Color BackColor
    {
        get
        {
            return _backColor;
        }
        set
        {
            _backColor = value;
        }
    }

    public Color ForeColor
    {
        get
        {
            return _foreColor;
        }
        set
        {
            _foreColor = value;
        }
    }

    internal void SetStyle(EldaLix.SVG.HatchStyle value)
    {
        _style = value;
    }

    internal EldaLix.SVG.HatchStyle GetStyle()
    {
        return _style;
    }

    /// <summary>
    /// True only for styles whose integer value is from 1 to 55. For example, style 0 gives false,
    /// 10 gives true, and 56 or above gives false.
    /// </summary>
    public bool IsPattern
    {
        get
        {
            if ((int)_style != 0)
            {
                return (int)_style < 56;
            }
            return false;
        }
    }

    /// <summary>
    /// Compares back colour and style only, so two hatches that differ only in ForeColor are equal.
    /// </summary>
    public static bool operator ==(Hatch hatch, Hatch hatch1)
    {
        if (hatch._backColor == hatch1._backColor)
        {
            return hatch._style == hatch1._style;
        }
        return false;
    }

    public static bool operator !=(Hatch hatch, Hatch hatch1)
    {
        if (hatch._backColor == hatch1._backColor)
        {
            return hatch._style != hatch1._style;
        }
        return true;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public override bool Equals(object obj)
    {
        if (obj is Hatch)
        {
            return this == (Hatch)obj;
        }
        return false;
    }

    /// <summary>
    /// Shows the name of the style enum value, not the colours.
    /// </summary>
    public override string ToString()
    {
        return _style.ToString();
    }

}
