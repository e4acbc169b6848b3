namespace EldaLix.SVG.Interface.Paths
{
    /// <summary>
    /// Marks the relative cubic Bezier segment (path letter c).
    /// </summary>
    public interface ISVGPathSegCurvetoCubicRel
    {
    }
}
