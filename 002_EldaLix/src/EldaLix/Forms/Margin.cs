/*
 * Stores four margin sides as a serializable value. The constructor and every setter clamp
 * negative input to zero, so no public member can leave a side below zero. Equality compares all
 * four sides.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;
namespace EldaLix.Forms;


[Serializable]
[TypeConverter(typeof(MarginTypeConverters.MarginConverter))]
[ComVisible(true)]
public struct Margin
{

    private int _left;


    private int _right;


    private int _top;


    private int _bottom;

    /// <summary>
    /// Arguments come in left, top, right, bottom order. For example, new Margin(-3, 4, 0, 10)
    /// stores Left 0, Top 4, Right 0, Bottom 10.
    /// </summary>
    public Margin(int left, int top, int right, int bottom)
    {
        _left = Math.Max(0, left);
        _right = Math.Max(0, right);
        _top = Math.Max(0, top);
        _bottom = Math.Max(0, bottom);
    }

    public int Left
    {
        get
        {
            return _left;
        }
        set
        {
            // Math.Max(0, value) turns -5 into 0 and keeps 7 as 7; the other three setters work
            // the same way.
            _left = Math.Max(0, value);
        }
    }

    public int Top
    {
        get
        {
            return _top;
        }
        set
        {
            _top = Math.Max(0, value);
        }
    }

    public int Right
    {
        get
        {
            return _right;
        }
        set
        {
            _right = Math.Max(0, value);
        }
    }

    public int Bottom
    {
        get
        {
            return _bottom;
        }
        set
        {
            _bottom = Math.Max(0, value);
        }
    }

    /// <summary>
    /// Checks left, then right, then top, then bottom, and returns false at the first mismatch.
    /// </summary>
    public static bool operator ==(Margin margin1, Margin margin2)
    {
        if (margin1._left == margin2._left)
        {
            if (margin1._right == margin2._right)
            {
                if (margin1._top == margin2._top)
                {
                    return margin1._bottom == margin2._bottom;
                }
                return false;
            }
            return false;
        }
        return false;
    }

    /// <summary>
    /// Checks in the same order as == and returns true at the first mismatch; when the first three
    /// sides match, it reports whether the bottoms differ.
    /// </summary>
    public static bool operator !=(Margin margin1, Margin margin2)
    {
        if (margin1._left == margin2._left)
        {
            if (margin1._right == margin2._right)
            {
                if (margin1._top == margin2._top)
                {
                    return margin1._bottom != margin2._bottom;
                }
                return true;
            }
            return true;
        }
        return true;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    /// <summary>
    /// Null and boxed values that are not a Margin give false.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj is Margin)
        {
            return this == (Margin)obj;
        }
        return false;
    }

}
