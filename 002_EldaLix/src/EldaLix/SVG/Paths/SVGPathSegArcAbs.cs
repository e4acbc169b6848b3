using EldaLix.SVG.Interface.Paths;

namespace EldaLix.SVG.Paths
{
    /// <summary>
    /// Absolute elliptical arc (path letter A) to (X, Y).
    /// </summary>
    public class SVGPathSegArcAbs : SVGPathSegArc
    {
        public SVGPathSegArcAbs(float x, float y, float r1, float r2, float angle, bool largeArcFlag, bool sweepFlag)
            : base(x, y, r1, r2, angle, largeArcFlag, sweepFlag)
        {
            pathSegType = SVG_PATHSEG_ARC_ABS;
            pathLetter = "A";
        }
    }
}
