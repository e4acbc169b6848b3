/*
 * Bundles an arrow, the SVG marker element drawn for it, an end-arrow flag and a string ID into
 * one value. Callers read and replace each part through properties or Get/Set pairs.
 */
namespace EldaLix.ArrowHeads;


/// <summary>
/// Because this is a struct, running the setters on a copy taken from a collection or a return
/// value changes only that copy.
/// </summary>
internal struct ArrowHead
{

    private bool _endArrow;


    private EldaLix.Forms.Arrow _arrow;


    private EldaLix.SVG.ClipAndMask.SVGMarkerElement _marker;


    private string _id;

    public ArrowHead(EldaLix.Forms.Arrow arrow, EldaLix.SVG.ClipAndMask.SVGMarkerElement marker, bool endArrow, string id)
    {
        _endArrow = endArrow;
        _marker = marker;
        _arrow = arrow;
        _id = id;
    }

    public string ID
    {
        get
        {
            return _id;
        }
        set
        {
            _id = value;
        }
    }

    public bool EndArrow
    {
        get
        {
            return _endArrow;
        }
        set
        {
            _endArrow = value;
        }
    }

    public void SetArrow(EldaLix.Forms.Arrow arrow)
    {
        _arrow = arrow;
    }

    public EldaLix.Forms.Arrow GetArrow()
    {
        return _arrow;
    }

    public void SetMarker(EldaLix.SVG.ClipAndMask.SVGMarkerElement marker)
    {
        _marker = marker;
    }

    public EldaLix.SVG.ClipAndMask.SVGMarkerElement GetMarker()
    {
        return _marker;
    }

    /// <summary>
    /// Returns only the ID, so text views of an arrow head show that string, or null when no ID was
    /// given.
    /// </summary>
    public override string ToString()
    {
        return _id;
    }

}
