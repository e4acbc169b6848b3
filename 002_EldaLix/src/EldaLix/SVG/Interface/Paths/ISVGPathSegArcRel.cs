namespace EldaLix.SVG.Interface.Paths
{
    /// <summary>
    /// Marks the relative elliptical arc segment (path letter a).
    /// </summary>
    public interface ISVGPathSegArcRel
    {
    }
}
