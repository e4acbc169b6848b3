/*
 * Holds a font description as a mutable value type: family name, size, and bold, italic and
 * underline flags. Value equality compares all of these except size.
 */
using EldaLix.SVG;
namespace EldaLix.Forms;


public struct TextStyle
{

    private string _fontName;


    private float _size;


    private bool _bold;


    private bool _italic;


    private bool _underline;

    public string FontName
    {
        get
        {
            return _fontName;
        }
        set
        {
            _fontName = value;
        }
    }

    public float Size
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

    public bool Bold
    {
        get
        {
            return _bold;
        }
        set
        {
            _bold = value;
        }
    }

    public bool Italic
    {
        get
        {
            return _italic;
        }
        set
        {
            _italic = value;
        }
    }

    public bool Underline
    {
        get
        {
            return _underline;
        }
        set
        {
            _underline = value;
        }
    }

    /// <summary>
    /// Stores fontname as given, null included, and does not check the size range.
    /// </summary>
    public TextStyle(string fontname, float size, bool bold, bool italic, bool underline)
    {
        _fontName = fontname;
        _size = size;
        _bold = bold;
        _italic = italic;
        _underline = underline;
    }

    /// <summary>
    /// Compares italic, font name, bold, then underline, but not size, so 10-point and 12-point
    /// Arial with the same flags are equal. Font names use string ==, which is ordinal and
    /// case-sensitive: "Arial" and "arial" differ, and two null names match.
    /// </summary>
    public static bool operator ==(TextStyle text1, TextStyle text2)
    {
        if (text1._italic == text2._italic && text1._fontName == text2._fontName && text1._bold == text2._bold)
        {
            return text1._underline == text2._underline;
        }
        return false;
    }

    /// <summary>
    /// Matches == and likewise ignores size.
    /// </summary>
    public static bool operator !=(TextStyle text1, TextStyle text2)
    {
        if (text1._italic == text2._italic && text1._fontName == text2._fontName && text1._bold == text2._bold)
        {
            return text1._underline != text2._underline;
        }
        return true;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    /// <summary>
    /// Null or any object that is not a TextStyle gives false.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj is TextStyle)
        {
            return this == (TextStyle)obj;
        }
        return false;
    }

}
