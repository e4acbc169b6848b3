namespace EldaLix.SVG.Interface.Paths
{
    /// <summary>
    /// Marks the relative quadratic Bezier segment (path letter q).
    /// </summary>
    public interface ISVGPathSegCurvetoQuadraticRel
    {
    }
}
