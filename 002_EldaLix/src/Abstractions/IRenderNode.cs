namespace Abstractions
{
    /// <summary>
    /// Marks a renderer: an object that draws one element of a document onto a Graphics. The
    /// renderer base and the renderers derived from it carry it.
    /// </summary>
    internal interface IRenderNode
    {
    }
}
