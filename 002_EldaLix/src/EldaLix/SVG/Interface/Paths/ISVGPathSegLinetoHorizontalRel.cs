namespace EldaLix.SVG.Interface.Paths
{
    /// <summary>
    /// Marks the relative horizontal line segment (path letter h).
    /// </summary>
    public interface ISVGPathSegLinetoHorizontalRel
    {
    }
}
