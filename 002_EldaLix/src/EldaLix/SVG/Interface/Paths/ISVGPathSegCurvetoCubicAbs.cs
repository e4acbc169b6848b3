namespace EldaLix.SVG.Interface.Paths
{
    /// <summary>
    /// Marks the absolute cubic Bezier segment (path letter C).
    /// </summary>
    public interface ISVGPathSegCurvetoCubicAbs
    {
    }
}
