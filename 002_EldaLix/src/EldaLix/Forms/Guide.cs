/*
 * Holds guide-line settings as a serializable value: whether guides are shown, whether they are
 * locked, and their colour. Designers edit it through GuideConverter and a named UITypeEditor.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.InteropServices;
namespace EldaLix.Forms;


[Serializable]
[ComVisible(true)]
[TypeConverter(typeof(GuideConverter))]
[Editor("Wm5gbwIEJs3lc0uSJ2E.nu8AvLI5aIGtXgSNekq", typeof(UITypeEditor))]
public struct Guide
{

    private bool _visible;


    private bool _lock;


    private Color _color;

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

    public bool Lock
    {
        get
        {
            return _lock;
        }
        set
        {
            _lock = value;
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
    /// The islock argument fills Lock, and all three values are stored unchanged.
    /// </summary>
    public Guide(bool visible, bool islock, Color color)
    {
        _color = color;
        _lock = islock;
        _visible = visible;
    }

    /// <summary>
    /// Two guides are equal when visibility, lock state and colour all match. Colour is checked
    /// only after both flags agree.
    /// </summary>
    public static bool operator ==(Guide guide1, Guide guide2)
    {
        if (guide1.Visible == guide2.Visible && guide1.Lock == guide2.Lock)
        {
            return guide1.Color == guide2.Color;
        }
        return false;
    }

    /// <summary>
    /// Returns true at the first differing flag without comparing colour; when both flags agree, it
    /// reports whether the colours differ.
    /// </summary>
    public static bool operator !=(Guide guide1, Guide guide2)
    {
        if (guide1.Visible == guide2.Visible && guide1.Lock == guide2.Lock)
        {
            return guide1.Color != guide2.Color;
        }
        return true;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    /// <summary>
    /// Only a boxed Guide can be equal; any other object or null gives false.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj is Guide)
        {
            return this == (Guide)obj;
        }
        return false;
    }

}
