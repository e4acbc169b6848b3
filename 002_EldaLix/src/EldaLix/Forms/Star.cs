/*
 * Holds a star shape's vertex count and indent. The setters clamp each value to a fixed range, and
 * equality compares both.
 */
using System;
namespace EldaLix.Forms;


public struct Star
{

    private int _numberOfVertexes;


    private float _indent;

    /// <summary>
    /// Stores both values as given, because only the property setters clamp. A star built here can
    /// therefore hold a count below 3 or an indent above 5.
    /// </summary>
    public Star(int numerOfVertexes, float indent)
    {
        _numberOfVertexes = numerOfVertexes;
        _indent = indent;
    }

    public int NumberOfVertexes
    {
        get
        {
            return _numberOfVertexes;
        }
        set
        {
            // Clamps the count to 3 through 100: 2 becomes 3, and 150 becomes 100.
            value = Math.Max(3, Math.Min(100, value));
            _numberOfVertexes = value;
        }
    }

    public float Indent
    {
        get
        {
            return _indent;
        }
        set
        {
            // Clamps the indent to -10 through 5: 7.5 becomes 5, and -12 becomes -10.
            value = (float)Math.Min(5f, Math.Max(-10f, value));
            _indent = value;
        }
    }

    /// <summary>
    /// Indents must match by exact float equality before the vertex counts are compared.
    /// </summary>
    public static bool operator ==(Star star1, Star star2)
    {
        if (star1._indent == star2._indent)
        {
            return star1._numberOfVertexes == star2._numberOfVertexes;
        }
        return false;
    }

    public static bool operator !=(Star star1, Star star2)
    {
        if (star1._numberOfVertexes == star2._numberOfVertexes)
        {
            return star1._indent != star2._indent;
        }
        return true;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public override bool Equals(object obj)
    {
        if (obj is Star)
        {
            return this == (Star)obj;
        }
        return false;
    }

}
