namespace EldaLix.SVG.Interface.Paths
{
    /// <summary>
    /// Marks the relative move segment (path letter m).
    /// </summary>
    public interface ISVGPathSegMovetoRel
    {
    }
}
