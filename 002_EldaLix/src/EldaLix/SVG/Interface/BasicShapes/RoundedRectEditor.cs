namespace EldaLix.SVG.Interface.BasicShapes
{
    /// <summary>
    /// Marks the box-shaped elements (rectangles and images) whose node handles are the four
    /// corners, plus, for a rectangle, the two corner-radius handles. The node tool edits them as
    /// a box through these handles.
    /// </summary>
    public interface RoundedRectEditor
    {
    }
}
