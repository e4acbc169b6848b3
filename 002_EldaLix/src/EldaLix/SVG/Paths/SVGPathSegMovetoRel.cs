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
				// Coordinates use the current culture's formatting, so a comma decimal separator
				// can appear in the output.
				return "m" + X.ToString() + ' ' + Y.ToString();
			}
		}
	}
}
