using EldaLix.SVG.DataType;
using EldaLix.SVG.Interface.DataType;
using EldaLix.SVG.Paint;

namespace StyleMerging {
    /// <summary>
    /// Each merge prefers the own value when it is set and otherwise falls back to the inherited
    /// one. The inner else branches are reached only when own is not empty, so their empty checks
    /// never succeed.
    /// </summary>
    class SvgValueMerger {
        public static SVGNumber MergeNumber(SVGNumber inherited, SVGNumber own) {
            // When both are empty the inherited instance itself is returned, not a copy; every
            // other path builds a new instance so the result does not share the source object.
            if (own.IsEmpty) {
                if ((inherited.IsEmpty)) {
                    return inherited;
                }
                return new SVGNumber(inherited.Value);
            }
            else {
                if ((own.IsEmpty == false)) {
                    return new SVGNumber(own.Value);
                }
                else {
                    if (own.IsEmpty) {
                        if ((inherited.IsEmpty)) {
                            return inherited;
                        }
                        return new SVGNumber(inherited.Value);
                    }
                    return new SVGNumber(own.Value);
                }
            }
        }

        public static SVGLength MergeLength(SVGLength inherited, SVGLength own) {
            if (own.IsEmpty) {
                if ((inherited.IsEmpty)) {
                    return inherited;
                }
                // Copies the value together with its two additional length fields so the unit
                // information is kept.
                return new SVGLength(inherited.Value, inherited.OwnerElement, inherited.Direction);
            }
            else {
            	ISVGLength length;
                if ((own.IsEmpty == false)) {
                    length = own;
                    return new SVGLength(length.Value, ((SVGLength)(length)).OwnerElement, ((SVGLength)(length)).Direction);
                }
                else {
                    if (own.IsEmpty) {
                        if ((inherited.IsEmpty)) {
                            return inherited;
                        }
                        return new SVGLength(inherited.Value, inherited.OwnerElement, inherited.Direction);
                    }
                    ISVGLength ownLength;
                    ownLength = own;
                    return new SVGLength(ownLength.Value, ((SVGLength)(ownLength)).OwnerElement, ((SVGLength)(ownLength)).Direction);
                }
            }
        }

        public static SVGPaint MergePaint(SVGPaint inherited, SVGPaint own) {
            if (own.IsEmpty) {
                if ((inherited.IsEmpty)) {
                    return inherited;
                }
                // A fresh paint is built from the three parts read from the inherited value.
                return new SVGPaint(inherited.GetPaintText(), inherited.OwnerElement, inherited.DefaultValue);
            }
            else {
                if ((own.IsEmpty == false)) {
                    SVGPaint paint;
                    paint = own;
                    return new SVGPaint(paint.GetPaintText(), paint.OwnerElement, paint.DefaultValue);
                }
                else {
                    if (own.IsEmpty) {
                        if ((inherited.IsEmpty)) {
                            return inherited;
                        }
                        return new SVGPaint(inherited.GetPaintText(), inherited.OwnerElement, inherited.DefaultValue);
                    }
                    return new SVGPaint(own.GetPaintText(), own.OwnerElement, own.DefaultValue);
                }
            }
        }

        public static SVGString MergeString(SVGString inherited, SVGString own) {
            if (own.IsEmpty) {
                if ((inherited.IsEmpty)) {
                    return inherited;
                }
                return new SVGString(inherited.Value);
            }
            else {
                if ((own.IsEmpty == false)) {
                    return new SVGString(own.Value);
                }
                else {
                    if (own.IsEmpty) {
                        if ((inherited.IsEmpty)) {
                            return inherited;
                        }
                        return new SVGString(inherited.Value);
                    }
                    return new SVGString(own.Value);
                }
            }
        }
    }
}
