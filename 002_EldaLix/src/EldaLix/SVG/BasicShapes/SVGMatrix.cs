using System.Drawing.Drawing2D;
using EldaLix.SVG.DataType;
using EldaLix.SVG.Interface.DataType;

namespace EldaLix.SVG.BasicShapes
{
    /// <summary>
    /// An affine matrix with the six entries a, b, c, d, e, f of SVG's matrix(a,b,c,d,e,f); they
    /// are the GDI+ entries M11, M12, M21, M22, OffsetX, OffsetY. The entries are copied, so the
    /// matrix does not change with the GDI+ matrix it was made from.
    /// </summary>
    public class SVGMatrix : SVGType
    {
        private float[] elements;

        /// <summary>
        /// A matrix with the entries of the GDI+ matrix.
        /// </summary>
        public SVGMatrix(Matrix matrix)
        {
            elements = matrix.Elements;
        }

        /// <summary>
        /// A new GDI+ matrix with these entries; the caller owns it and disposes it.
        /// </summary>
        public Matrix GetGDIMatrix()
        {
            return new Matrix(elements[0], elements[1], elements[2], elements[3], elements[4], elements[5]);
        }

        /// <summary>
        /// The matrix as transform attribute text, "matrix(a,b,c,d,e,f)", with "." as decimal
        /// mark. For example, a translation by 10 and 20 gives "matrix(1,0,0,1,10,20)".
        /// </summary>
        public override string ToString()
        {
            return "matrix(" + SVGNumber.FormatNumber(elements[0]) + ","
                + SVGNumber.FormatNumber(elements[1]) + ","
                + SVGNumber.FormatNumber(elements[2]) + ","
                + SVGNumber.FormatNumber(elements[3]) + ","
                + SVGNumber.FormatNumber(elements[4]) + ","
                + SVGNumber.FormatNumber(elements[5]) + ")";
        }
    }
}
