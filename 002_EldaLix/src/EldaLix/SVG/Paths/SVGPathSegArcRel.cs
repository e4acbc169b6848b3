using EldaLix.SVG.Interface.Paths;

namespace EldaLix.SVG.Paths
{
    public class SVGPathSegArcRel : SVGPathSegArc, ISVGPathSegArcRel
    {

        public SVGPathSegArcRel(float x, float y, float r1, float r2, float angle, bool largeArcFlag, bool sweepFlag)
            : base(x, y, r1, r2, angle, largeArcFlag, sweepFlag)
        {
            // Lowercase letter marks relative coordinates; isRelative is set after the base
            // constructor so it overrides any default there.
            this.pathLetter = "a";
            this.pathSegType = 11;
            this.isRelative = true;
        }

        public override string PathString
        {
            get
            {


                // Flags are written as 1 or 0 because path text takes numeric flags, not true or
                // false.
                return "a" + FormatNumber(this.R1) + " " + FormatNumber(this.R2) + " " + FormatNumber(this.Angle) + " " +
                    (this.LargeArcFlag ? "1" : "0") + " " + (this.SweepFlag ? "1" : "0") + " " + FormatNumber(this.X) + " " + FormatNumber(this.Y);


            }
        }

    }
}
