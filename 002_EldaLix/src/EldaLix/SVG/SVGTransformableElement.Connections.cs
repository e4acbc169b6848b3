using System;

namespace EldaLix.SVG
{
    public partial class SVGTransformableElement
    {
        public global::EldaLix.SVG.ConnectionType Type { get { throw new NotImplementedException("SKEL"); } }
    }
}
