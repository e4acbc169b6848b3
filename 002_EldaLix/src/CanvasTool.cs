/// <summary>
/// The base of every tool that works on the canvas of a vector control: the shape, transform,
/// connection, node, path and zoom tools and the text editor. The control keeps one active tool
/// and disposes it when another one takes over.
/// </summary>
public partial class CanvasTool
{
    /// <summary>
    /// Creates the tool; derived tools attach themselves to their canvas.
    /// </summary>
    public CanvasTool()
    {
    }

    /// <summary>
    /// Detaches the tool from its canvas and releases what it holds. The base holds nothing;
    /// derived tools unhook their handlers, free their pens and paths, and call this last.
    /// </summary>
    public virtual void Dispose()
    {
    }
}
