/*
 * Pairs a length unit with a visibility flag as a serializable value used only inside this
 * assembly. Designers convert it with UnitVisibilityConverter.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
namespace EldaLix.Units;


[Serializable]
[ComVisible(true)]
[TypeConverter(typeof(UnitConversion.UnitVisibilityConverter))]
internal struct UnitSetting
{

    private LengthUnit _unitType;


    private bool _visible;

    public LengthUnit UnitType
    {
        get
        {
            return _unitType;
        }
        set
        {
            _unitType = value;
        }
    }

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

    /// <summary>
    /// The visibility flag comes first and the unit type second, the reverse of the property order.
    /// </summary>
    public UnitSetting(bool visible, LengthUnit unitType)
    {
        _visible = visible;
        _unitType = unitType;
    }

    /// <summary>
    /// Equal when both the visibility flag and the unit type match.
    /// </summary>
    public static bool operator ==(UnitSetting setting1, UnitSetting setting2)
    {
        if (setting1.Visible == setting2.Visible)
        {
            return setting1.UnitType == setting2.UnitType;
        }
        return false;
    }

    /// <summary>
    /// True when either part differs; visibility is checked first.
    /// </summary>
    public static bool operator !=(UnitSetting setting1, UnitSetting setting2)
    {
        if (setting1.Visible == setting2.Visible)
        {
            return !(setting1.UnitType == setting2.UnitType);
        }
        return true;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    /// <summary>
    /// Only a boxed UnitSetting can be equal; other objects and null give false.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj is UnitSetting)
        {
            return this == (UnitSetting)obj;
        }
        return false;
    }

}
