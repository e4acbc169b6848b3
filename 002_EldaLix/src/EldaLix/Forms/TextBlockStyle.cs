/*
 * Groups the colour and the horizontal and vertical alignment used to lay out a text block, with
 * value equality over all three.
 */
using System.Drawing;
using EldaLix.SVG;
namespace EldaLix.Forms;


public struct TextBlockStyle
{

    private Color _textColor;


    private EldaLix.SVG.Alignment _alignment;


    private EldaLix.SVG.VerticalAlignment _verticalAlignment;

    /// <summary>
    /// Stores all three values as given, without checks.
    /// </summary>
    public TextBlockStyle(Color textColor, EldaLix.SVG.Alignment alignment, EldaLix.SVG.VerticalAlignment verticalAlignment)
    {
        _textColor = textColor;
        _alignment = alignment;
        _verticalAlignment = verticalAlignment;
    }

    public Color TextColor
    {
        get
        {
            return _textColor;
        }
        set
        {
            _textColor = value;
        }
    }

    public EldaLix.SVG.Alignment Alignment
    {
        get
        {
            return _alignment;
        }
        set
        {
            _alignment = value;
        }
    }

    public EldaLix.SVG.VerticalAlignment VerticalAlignment
    {
        get
        {
            return _verticalAlignment;
        }
        set
        {
            _verticalAlignment = value;
        }
    }

    /// <summary>
    /// Equal when text colour, horizontal alignment and vertical alignment all match.
    /// System.Drawing.Color's == compares both the ARGB value and whether the colour is named, so
    /// Color.Red and Color.FromArgb(255, 0, 0) are not equal.
    /// </summary>
    public static bool operator ==(TextBlockStyle text1, TextBlockStyle text2)
    {
        if (text1._textColor == text2._textColor && text1._alignment == text2._alignment)
        {
            return text1._verticalAlignment == text2._verticalAlignment;
        }
        return false;
    }

    /// <summary>
    /// Returns true when the colour or the horizontal alignment differs; otherwise it reports
    /// whether the vertical alignments differ.
    /// </summary>
    public static bool operator !=(TextBlockStyle text1, TextBlockStyle text2)
    {
        if (text1._textColor == text2._textColor && text1._alignment == text2._alignment)
        {
            return text1._verticalAlignment != text2._verticalAlignment;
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
    /// Null or a boxed value of another type gives false.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj is TextBlockStyle)
        {
            return this == (TextBlockStyle)obj;
        }
        return false;
    }

}
