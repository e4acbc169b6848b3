namespace EldaLix.SVG.Interface.BasicShapes
{
    /// <summary>
    /// Marks the connector elements (connections and their branches). Their geometry follows the
    /// elements they are attached to, so the node tool neither moves nor copies them as a whole.
    /// </summary>
    public interface ISVGConnectElement
    {
    }
}
