using EldaLix.SVG.Interface.Paths;

namespace EldaLix.SVG.Paths
{
    /// <summary>
    /// Absolute straight line (path letter L) to (X, Y).
    /// </summary>
    public class SVGPathSegLinetoAbs : SVGPathSegLine
    {
        public SVGPathSegLinetoAbs(float x, float y)
            : base(x, y)
        {
            pathSegType = SVG_PATHSEG_LINETO_ABS;
            pathLetter = "L";
        }
    }
}
