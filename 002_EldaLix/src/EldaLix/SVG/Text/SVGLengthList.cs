using System.Collections.Generic;
using System.Text.RegularExpressions;
using EldaLix.SVG.DataType;
using EldaLix.SVG.Interface;
using EldaLix.SVG.Interface.DataType;

namespace EldaLix.SVG.Text
{
    /// <summary>
    /// A list of lengths, such as the x, y, dx and dy values of a text element that place its
    /// characters one by one.
    /// </summary>
    public class SVGLengthList : SVGType
    {
        private static readonly Regex separatorPattern = new Regex(@"[\s,]+", RegexOptions.Compiled);

        private List<SVGLength> items;

        /// <summary>
        /// Reads the list text: lengths separated by white space and/or commas, each belonging to
        /// the element and measured in the direction. Blank text gives an empty list. An item
        /// that is not a length stays in the list; reading its Value raises an SVGException.
        /// </summary>
        public SVGLengthList(string listText, ISVGElement element, LengthDirection direction)
        {
            items = new List<SVGLength>();
            string text = (listText ?? string.Empty).Trim();
            if (text.Length == 0)
            {
                return;
            }
            foreach (string item in separatorPattern.Split(text))
            {
                if (item.Length > 0)
                {
                    items.Add(new SVGLength(item, element, direction));
                }
            }
        }

        /// <summary>
        /// Number of lengths.
        /// </summary>
        public int NumberOfItems
        {
            get
            {
                return items.Count;
            }
        }

        /// <summary>
        /// The length at the index (0 to NumberOfItems - 1).
        /// </summary>
        public SVGLength GetItem(int index)
        {
            return items[index];
        }
    }
}
