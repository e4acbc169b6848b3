namespace EldaLix.SVG.Interface
{
    /// <summary>
    /// The preserveAspectRatio value of a viewport element: how its view box is fitted into the
    /// viewport.
    /// </summary>
    public interface ISVGPreserveAspectRatio
    {
        /// <summary>
        /// The alignment keyword: "none" or one of "xMinYMin" to "xMaxYMax".
        /// </summary>
        string Align { get; }

        /// <summary>
        /// "meet" to fit the whole view box, "slice" to fill the whole viewport.
        /// </summary>
        string MeetOrSlice { get; }
    }
}
