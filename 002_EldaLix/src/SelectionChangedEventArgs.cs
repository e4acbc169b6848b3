using System;
using Positioning;

/// <summary>
/// Tells which range of a text was selected before a change of the selection and which is
/// selected now. The positions are those the selection holds, start before end.
/// </summary>
internal class SelectionChangedEventArgs : EventArgs
{
    private readonly NodePosition oldStart;
    private readonly NodePosition oldEnd;
    private readonly NodePosition newStart;
    private readonly NodePosition newEnd;

    /// <summary>
    /// The selection went from <paramref name="oldStart"/>-<paramref name="oldEnd"/> to
    /// <paramref name="newStart"/>-<paramref name="newEnd"/>.
    /// </summary>
    internal SelectionChangedEventArgs(NodePosition oldStart, NodePosition oldEnd, NodePosition newStart, NodePosition newEnd)
    {
        this.oldStart = oldStart;
        this.oldEnd = oldEnd;
        this.newStart = newStart;
        this.newEnd = newEnd;
    }

    /// <summary>
    /// The start of the range before the change.
    /// </summary>
    public NodePosition OldStart
    {
        get { return oldStart; }
    }

    /// <summary>
    /// The end of the range before the change.
    /// </summary>
    public NodePosition OldEnd
    {
        get { return oldEnd; }
    }

    /// <summary>
    /// The start of the range now.
    /// </summary>
    public NodePosition NewStart
    {
        get { return newStart; }
    }

    /// <summary>
    /// The end of the range now.
    /// </summary>
    public NodePosition NewEnd
    {
        get { return newEnd; }
    }
}
