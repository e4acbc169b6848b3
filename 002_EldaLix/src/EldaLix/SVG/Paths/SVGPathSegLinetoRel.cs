using EldaLix.SVG.Interface.Paths;

namespace EldaLix.SVG.Paths
{
    /// <summary>
    /// Relative straight line (path letter l): (X, Y) is the offset from the previous end point.
    /// </summary>
    public class SVGPathSegLinetoRel : SVGPathSegLine
    {
        public SVGPathSegLinetoRel(float x, float y)
            : base(x, y)
        {
            pathSegType = SVG_PATHSEG_LINETO_REL;
            pathLetter = "l";
            isRelative = true;
        }
    }
}
