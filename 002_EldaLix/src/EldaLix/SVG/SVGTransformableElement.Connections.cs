using System;
using Resources2;

namespace EldaLix.SVG
{
    public partial class SVGTransformableElement
    {
        /// <summary>
        /// The connection type written on the element (the attribute the connection tool stores
        /// the canvas's connection type in); <see cref="ConnectionType.Dynamic"/> when the
        /// attribute is missing or names no connection type.
        /// </summary>
        public ConnectionType Type
        {
            get
            {
                string text = GetAttribute(StringTable.GetLiteral(9150)).Trim();
                ConnectionType type;
                if (text.Length > 0 && Enum.TryParse(text, true, out type) && Enum.IsDefined(typeof(ConnectionType), type))
                {
                    return type;
                }
                return ConnectionType.Dynamic;
            }
        }
    }
}
