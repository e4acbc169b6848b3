/*
 * Holds a font's family, style, optional variant and an order number, and builds a lookup key from
 * family, separator and style.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Fonts {
	class FontDescriptor {
		internal string FontFamily = string.Empty;
		internal string FontStyle = string.Empty;
		internal string Variant = string.Empty;
		internal int Order;

		internal FontDescriptor(string fontFamily, string fontStyle, string variant, int order) {
			this.Variant = variant;
			this.FontFamily = fontFamily;
			this.FontStyle = fontStyle;
			Order = order;
		}
		internal string BuildKey() {
			string key = FontFamily + Resources2.StringTable.GetLiteral(10068) + FontStyle;
			// A variant and its own separator are appended only when the variant is non-empty.
			if(Variant != null && Variant.Length > 0) {
				key += Resources2.StringTable.GetLiteral(20494) + Variant;
			}
			return key;
		}
	}
}
