using EldaLix.SVG.Interface.Paths;

namespace EldaLix.SVG.Paths
{
    /// <summary>
    /// Absolute move (path letter M): starts a new subpath at (X, Y).
    /// </summary>
    public class SVGPathSegMovetoAbs : SVGPathSegMove
    {
        public SVGPathSegMovetoAbs(float x, float y)
            : base(x, y)
        {
            pathSegType = SVG_PATHSEG_MOVETO_ABS;
            pathLetter = "M";
        }
    }
}
