using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text.RegularExpressions;
using EldaLix.SVG.BasicShapes;
using EldaLix.SVG.Interface.DataType;

namespace EldaLix.SVG.DataType
{
    /// <summary>
    /// The value of a transform attribute: a list of matrix, translate, scale, rotate, skewX and
    /// skewY transforms, separated by white space and/or commas. <see cref="FinalMatrix"/> is
    /// their product, the first transform outermost: "translate(10) scale(2)" maps (1, 1) to
    /// (12, 2).
    /// </summary>
    public class SVGTransformList : SVGType
    {
        /// <summary>
        /// One argument: an SVG number.
        /// </summary>
        private static readonly Regex numberPattern = new Regex(@"[+-]?(\d+(\.\d*)?|\.\d+)([eE][+-]?\d+)?", RegexOptions.Compiled);

        private SVGMatrix finalMatrix;

        /// <summary>
        /// Reads the transform attribute text. Blank text is the identity. As for any attribute
        /// value in error, a list that does not follow the syntax (an unknown name, a missing
        /// parenthesis, a wrong number of arguments) is ignored as a whole and gives the identity
        /// too.
        /// </summary>
        public SVGTransformList(string transformText)
        {
            using (Matrix matrix = new Matrix())
            {
                if (!TryApply(transformText ?? string.Empty, matrix))
                {
                    matrix.Reset();
                }
                finalMatrix = new SVGMatrix(matrix);
            }
        }

        /// <summary>
        /// The product of all transforms of the list, to apply to the element's coordinates.
        /// </summary>
        public SVGMatrix FinalMatrix
        {
            get
            {
                return finalMatrix;
            }
        }

        /// <summary>
        /// Multiplies every transform of the text into the matrix, each one prepended so that
        /// the last transform is applied to the coordinates first. False when the text does not
        /// follow the syntax.
        /// </summary>
        private static bool TryApply(string text, Matrix matrix)
        {
            int position = 0;
            bool first = true;
            while (true)
            {
                bool comma = false;
                while (position < text.Length && (char.IsWhiteSpace(text[position]) || (text[position] == ',' && !comma && !first)))
                {
                    comma = comma || text[position] == ',';
                    position++;
                }
                if (position >= text.Length)
                {
                    return !comma;
                }
                int nameStart = position;
                while (position < text.Length && char.IsLetter(text[position]))
                {
                    position++;
                }
                string name = text.Substring(nameStart, position - nameStart);
                while (position < text.Length && char.IsWhiteSpace(text[position]))
                {
                    position++;
                }
                if (position >= text.Length || text[position] != '(')
                {
                    return false;
                }
                position++;
                List<float> arguments = new List<float>();
                if (!ReadArguments(text, ref position, arguments))
                {
                    return false;
                }
                using (Matrix transform = CreateTransform(name, arguments))
                {
                    if (transform == null)
                    {
                        return false;
                    }
                    matrix.Multiply(transform, MatrixOrder.Prepend);
                }
                first = false;
            }
        }

        /// <summary>
        /// Reads numbers separated by white space and/or one comma up to and including the closing
        /// parenthesis.
        /// </summary>
        private static bool ReadArguments(string text, ref int position, List<float> arguments)
        {
            while (true)
            {
                bool comma = false;
                while (position < text.Length && (char.IsWhiteSpace(text[position]) || (text[position] == ',' && !comma && arguments.Count > 0)))
                {
                    comma = comma || text[position] == ',';
                    position++;
                }
                if (position >= text.Length)
                {
                    return false;
                }
                if (text[position] == ')')
                {
                    position++;
                    return !comma && arguments.Count > 0;
                }
                Match match = numberPattern.Match(text, position);
                if (!match.Success || match.Index != position)
                {
                    return false;
                }
                arguments.Add(SVGNumber.ParseNumberStr(match.Value));
                position += match.Length;
            }
        }

        /// <summary>
        /// The matrix of one transform, or null for an unknown name or a wrong number of
        /// arguments. Angles are in degrees.
        /// </summary>
        private static Matrix CreateTransform(string name, List<float> a)
        {
            Matrix transform = new Matrix();
            switch (name)
            {
                case "matrix":
                    if (a.Count == 6)
                    {
                        transform.Dispose();
                        return new Matrix(a[0], a[1], a[2], a[3], a[4], a[5]);
                    }
                    break;
                case "translate":
                    if (a.Count == 1 || a.Count == 2)
                    {
                        transform.Translate(a[0], a.Count == 2 ? a[1] : 0f);
                        return transform;
                    }
                    break;
                case "scale":
                    if (a.Count == 1 || a.Count == 2)
                    {
                        transform.Scale(a[0], a.Count == 2 ? a[1] : a[0]);
                        return transform;
                    }
                    break;
                case "rotate":
                    if (a.Count == 1)
                    {
                        transform.Rotate(a[0]);
                        return transform;
                    }
                    if (a.Count == 3)
                    {
                        transform.RotateAt(a[0], new PointF(a[1], a[2]));
                        return transform;
                    }
                    break;
                case "skewX":
                    if (a.Count == 1)
                    {
                        transform.Dispose();
                        return new Matrix(1f, 0f, (float)Math.Tan(a[0] * Math.PI / 180.0), 1f, 0f, 0f);
                    }
                    break;
                case "skewY":
                    if (a.Count == 1)
                    {
                        transform.Dispose();
                        return new Matrix(1f, (float)Math.Tan(a[0] * Math.PI / 180.0), 0f, 1f, 0f, 0f);
                    }
                    break;
            }
            transform.Dispose();
            return null;
        }
    }
}
