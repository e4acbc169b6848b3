using System;
using EldaLix.SVG.Interface;

namespace EldaLix.Rendering.SVG
{
    /// <summary>
    /// The preserveAspectRatio attribute: "[defer] &lt;align&gt; [meet | slice]". A value in error
    /// is ignored as SVG asks, leaving the default "xMidYMid meet".
    /// </summary>
    public class SVGPreserveAspectRatio : ISVGPreserveAspectRatio
    {
        private static readonly string[] alignValues = new string[]
        {
            "none", "xMinYMin", "xMidYMin", "xMaxYMin", "xMinYMid", "xMidYMid", "xMaxYMid", "xMinYMax", "xMidYMax", "xMaxYMax"
        };

        private string align;
        private string meetOrSlice;

        /// <summary>
        /// Reads the attribute text.
        /// </summary>
        public SVGPreserveAspectRatio(string attributeValue)
        {
            align = "xMidYMid";
            meetOrSlice = "meet";
            string[] tokens = (attributeValue ?? string.Empty).Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            int index = 0;
            if (index < tokens.Length && tokens[index] == "defer")
            {
                index++;
            }
            if (index >= tokens.Length || Array.IndexOf(alignValues, tokens[index]) < 0)
            {
                return;
            }
            string readAlign = tokens[index];
            index++;
            string readMeetOrSlice = "meet";
            if (index < tokens.Length)
            {
                if (tokens[index] != "meet" && tokens[index] != "slice")
                {
                    return;
                }
                readMeetOrSlice = tokens[index];
                index++;
            }
            if (index < tokens.Length)
            {
                return;
            }
            align = readAlign;
            meetOrSlice = readMeetOrSlice;
        }

        /// <summary>
        /// The alignment keyword: "none" or one of "xMinYMin" to "xMaxYMax".
        /// </summary>
        public string Align
        {
            get
            {
                return align;
            }
        }

        /// <summary>
        /// "meet" or "slice".
        /// </summary>
        public string MeetOrSlice
        {
            get
            {
                return meetOrSlice;
            }
        }
    }
}
