using EldaLix.SVG.Interface.Paths;

namespace EldaLix.SVG.Paths {
	public class SVGPathSegMovetoRel : SVGPathSegMove, ISVGPathSegMovetoRel {
		public SVGPathSegMovetoRel(float x, float y)
			: base(x, y) {
			pathSegType = 3;
			pathLetter = "m";
			isRelative = true;
		}
		public override string PathString {
			get {
				// Coordinates use the invariant culture's formatting, so no comma decimal separator
				// can appear in the output.
				return "m" + FormatNumber(X) + ' ' + FormatNumber(Y);
			}
		}
	}
}
