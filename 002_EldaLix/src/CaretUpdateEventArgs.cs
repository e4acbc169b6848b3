using System;
using SvgTextEditing;

/// <summary>
/// Tells where the caret of a text editor was and where it is now.
/// </summary>
public class CaretUpdateEventArgs : EventArgs
{
    private readonly SvgTextLayout oldLayout;
    private readonly int oldOffset;
    private readonly SvgTextLayout newLayout;
    private readonly int newOffset;

    /// <summary>
    /// The caret moved from <paramref name="oldOffset"/> in <paramref name="oldLayout"/> to
    /// <paramref name="newOffset"/> in <paramref name="newLayout"/>.
    /// </summary>
    internal CaretUpdateEventArgs(SvgTextLayout oldLayout, int oldOffset, SvgTextLayout newLayout, int newOffset)
    {
        this.oldLayout = oldLayout;
        this.oldOffset = oldOffset;
        this.newLayout = newLayout;
        this.newOffset = newOffset;
    }

    /// <summary>
    /// The run the caret was in.
    /// </summary>
    internal SvgTextLayout OldLayout()
    {
        return oldLayout;
    }

    /// <summary>
    /// The offset the caret was at.
    /// </summary>
    public int OldOffset()
    {
        return oldOffset;
    }

    /// <summary>
    /// The run the caret is in now.
    /// </summary>
    internal SvgTextLayout NewLayout()
    {
        return newLayout;
    }

    /// <summary>
    /// The offset the caret is at now.
    /// </summary>
    public int NewOffset()
    {
        return newOffset;
    }
}
