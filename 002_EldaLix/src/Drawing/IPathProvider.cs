/*
 * Lets implementers expose a System.Drawing GraphicsPath through the GPath property, whatever
 * their concrete type.
 */
namespace Drawing
{
    internal interface IPathProvider
    {
        System.Drawing.Drawing2D.GraphicsPath GPath { get; }
    }
}
