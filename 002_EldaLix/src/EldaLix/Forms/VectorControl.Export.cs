/*
 * Produces export elements from the drawing and turns several of the control's input, focus and
 * repaint events into element events, undo commits and invalidation. BuildExportElement picks the
 * root's children or the current selection and clones each one. It then either merges their
 * outlines into one path-data string through AppendPathData, or rebuilds them under a new
 * container through TransformElementTree. TransformElementTree pushes group transforms down to
 * children, bakes scales above 1 into coordinates, and gathers markers and use targets into a defs
 * block. Document recording is switched off during the build and restored before it returns, and a
 * per-name table maps element names to protection types.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;

using EldaLix.SVG.Document;
using EldaLix.SVG;
using EldaLix.SVG.BasicShapes;
using EldaLix.SVG.ClipAndMask;
using EldaLix.SVG.DataType;
using EldaLix.SVG.DocumentStructure;
using EldaLix.SVG.Paths;

#endregion // End of Using Directives

namespace EldaLix.Forms
{
    public partial class VectorControl : System.Windows.Forms.ScrollableControl
    {
        /// <summary>
        /// Recursively rewrites one cloned element for export and, when it is an
        /// SVGTransformableElement, appends it to target. references is shared across the whole
        /// export and collects the markers and use targets that later go into the defs block. The
        /// transform-list attribute is the one read through literal 1522, whose text is parsed into
        /// an SVGTransformList below.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void TransformElementTree(EldaLix.SVG.SVGElement target, EldaLix.SVG.SVGElement element, EldaLix.SVG.SVGElementCollection references)
        {
            EldaLix.SVG.SVGTransformableElement transformable;
            EldaLix.SVG.DocumentStructure.SVGUseElement useElement;

            // A group passes its transform text down. Each child's own text gets literal 24 and
            // the group's text appended after it, so the child's list ends with the group's
            // entries; for example, child text scale(2) under group text translate(5,0) becomes
            // scale(2), the separator, then translate(5,0). The group's own attribute is removed
            // after the loop so its transform is not applied a second time.
            if (element is EldaLix.SVG.DocumentStructure.SVGGElement)
            {
                string groupTransform = element.GetAttribute(Resources2.StringTable.GetLiteral(1522));

                EldaLix.SVG.SVGElementCollection children = (element as EldaLix.SVG.DocumentStructure.SVGGElement).ChildElements;

                for (int index = 0; index < children.Count; index++)
                {
                    // Blank or whitespace-only group text leaves the children's attributes
                    // untouched, but each child is still processed recursively.
                    if (groupTransform.Trim().Length > 0)
                    {
                        string childTransform = children[index].GetAttribute(Resources2.StringTable.GetLiteral(1522)) +
                            Resources2.StringTable.GetLiteral(24) + groupTransform;

                        children[index].SetSvgAttribute(Resources2.StringTable.GetLiteral(1522), childTransform);
                    }

                    TransformElementTree(target, children[index], references);
                }

                element.RemoveSvgAttribute(Resources2.StringTable.GetLiteral(1522));

            }
            else if (element is EldaLix.SVG.BasicShapes.SVGPointsElement)
            {
                string transformText = element.GetAttribute(Resources2.StringTable.GetLiteral(1522));
                bool transformed = false;

                if (transformText.Trim().Length > 0)
                {
                    EldaLix.SVG.DataType.SVGTransformList transformList = new EldaLix.SVG.DataType.SVGTransformList(transformText);
                    using (System.Drawing.Drawing2D.Matrix matrix = transformList.FinalMatrix.GetGDIMatrix())
                    {
                        if (!matrix.IsIdentity)
                        {
                            // Only a matrix whose Elements[0] or Elements[3] (the x and y scale
                            // entries of a GDI+ matrix) exceeds 1 is baked in. translate(10,5)
                            // gives [1,0,0,1,10,5], so the points and the attribute are kept.
                            // rotate(90) gives [0,1,-1,0,0,0] and is kept too. scale(2) gives
                            // [2,0,0,2,0,0], so each point is doubled and written to attribute
                            // 2896.
                            if (matrix.Elements[0] > 1 || matrix.Elements[3] > 1)
                            {
                                System.Drawing.PointF[] points =
                                    (element as EldaLix.SVG.BasicShapes.SVGPointsElement).Points.GetGDIPoints();

                                if (points != null && points.Length > 0)
                                {
                                    matrix.TransformPoints(points);
                                    element.SetSvgAttribute(Resources2.StringTable.GetLiteral(2896), FormatPoints(points));
                                    transformed = true;
                                }
                                points = null;
                            }
                        }
                    }

                    // The transform-list attribute is removed only when the points were rewritten;
                    // in every other case the element keeps its original transform text.
                    if (transformed)
                    {
                        element.RemoveSvgAttribute(Resources2.StringTable.GetLiteral(1522));
                    }
                }
            }
            else if (element is EldaLix.SVG.BasicShapes.SVGLineElement)
            {
                EldaLix.SVG.BasicShapes.SVGLineElement line = element as EldaLix.SVG.BasicShapes.SVGLineElement;

                string lineTransform = element.GetAttribute(Resources2.StringTable.GetLiteral(1522));
                bool lineTransformed = false;

                if (lineTransform.Trim().Length > 0)
                {
                    EldaLix.SVG.DataType.SVGTransformList lineTransformList = new
                        EldaLix.SVG.DataType.SVGTransformList(lineTransform);

                    // The matrix is cloned and the using block disposes the clone once the
                    // endpoints are computed.
                    using (System.Drawing.Drawing2D.Matrix lineMatrix = lineTransformList.FinalMatrix.GetGDIMatrix().Clone())
                    {
                        if (!lineMatrix.IsIdentity)
                        {
                            if (lineMatrix.Elements[0] > 1 || lineMatrix.Elements[3] > 1)
                            {
                                // Both endpoints are transformed in one call. They are written
                                // back to the four coordinate attributes (literals 2298, 2306,
                                // 2314, 2322) in X1, Y1, X2, Y2 order as invariant-culture text,
                                // so the decimal separator does not follow the current culture.
                                System.Drawing.PointF[] linePoints = new System.Drawing.PointF[]
                                {
                                    new PointF(line.X1.Value, line.Y1.Value),
                                    new PointF(line.X2.Value, line.Y2.Value)
                                };

                                lineMatrix.TransformPoints(linePoints);

                                line.SetSvgAttribute(Resources2.StringTable.GetLiteral(2298), linePoints[0].X.ToString(System.Globalization.CultureInfo.InvariantCulture));
                                line.SetSvgAttribute(Resources2.StringTable.GetLiteral(2306), linePoints[0].Y.ToString(System.Globalization.CultureInfo.InvariantCulture));

                                line.SetSvgAttribute(Resources2.StringTable.GetLiteral(2314), linePoints[1].X.ToString(System.Globalization.CultureInfo.InvariantCulture));
                                line.SetSvgAttribute(Resources2.StringTable.GetLiteral(2322), linePoints[1].Y.ToString(System.Globalization.CultureInfo.InvariantCulture));

                                linePoints = null;
                                lineTransformed = true;
                            }
                        }
                    }
                }


                if (lineTransformed)
                {
                    element.RemoveSvgAttribute(Resources2.StringTable.GetLiteral(1522));
                }
            }
            else if (element is EldaLix.SVG.BasicShapes.SVGConnectionElement)
            {
                EldaLix.SVG.BasicShapes.SVGConnectionElement connection = element as EldaLix.SVG.BasicShapes.SVGConnectionElement;
                // A connection is always turned into a path and swapped into its parent's place,
                // when it has a parent, before the attribute below is set on the new path. The
                // recursion's tail then checks the new path, not this original connection, when it
                // appends to target.
                EldaLix.SVG.SVGElement path = ((EldaLix.SVG.Interface.IPathConvertible)connection).ConvertToPath();

                if (connection.ParentElement != null)
                {
                    connection.ParentElement.ReplaceChildElement(path, connection);
                }

                // The new path gets attribute 1682 set to literal 2788 before the shared tail
                // appends it to target.
                path.SetSvgAttribute(Resources2.StringTable.GetLiteral(1682), Resources2.StringTable.GetLiteral(2788));
                element = path;
            }
            else if (element is EldaLix.SVG.Paths.SVGPathElement)
            {
                EldaLix.SVG.Paths.SVGPathElement pathElement = element as EldaLix.SVG.Paths.SVGPathElement;
                string pathTransform = element.GetAttribute(Resources2.StringTable.GetLiteral(1522));
                bool pathTransformed = false;

                if (pathTransform.Trim().Length > 0)
                {
                    EldaLix.SVG.DataType.SVGTransformList pathTransformList = new EldaLix.SVG.DataType.SVGTransformList(pathTransform);
                    System.Drawing.Drawing2D.Matrix pathMatrix = pathTransformList.FinalMatrix.GetGDIMatrix().Clone();
                    try
                    {
                        if (!pathMatrix.IsIdentity)
                        {
                            // Same scale test as for points and lines. When it passes, the
                            // segments are transformed in place and their regenerated PathString
                            // goes into attribute 2912, the same attribute BuildExportElement
                            // fills for its single merged path.
                            if (pathMatrix.Elements[0] > 1 || pathMatrix.Elements[3] > 1)
                            {
                                pathElement.TransformSegments(pathMatrix);
                                pathElement.SetSvgAttribute(Resources2.StringTable.GetLiteral(2912), pathElement.PathSegList.PathString);
                                pathTransformed = true;
                            }
                        }
                    }
                    finally
                    {
                        // The finally block disposes the cloned matrix even when TransformSegments
                        // throws.
                        if (pathMatrix != null) pathMatrix.Dispose();
                    }

                    if (pathTransformed)
                    {
                        element.RemoveSvgAttribute(Resources2.StringTable.GetLiteral(1522));
                    }
                }
            }
            else if (element is EldaLix.SVG.DocumentStructure.SVGImageElement)
            {
                EldaLix.SVG.DocumentStructure.SVGImageElement image = element as EldaLix.SVG.DocumentStructure.SVGImageElement;
                // An image leaves the whole job to FlattenTransform; this branch never reads the
                // transform-list attribute itself.
                image.FlattenTransform();
            }
            else
            {
                string elementTransform = element.GetAttribute(Resources2.StringTable.GetLiteral(1522));

                if (elementTransform.Trim().Length > 0)
                {
                    // Unlike the other branches, the matrix comes from the element's parsed
                    // Transform property. The attribute text is only checked for being non-blank,
                    // and the attribute stays in place.
                    using (System.Drawing.Drawing2D.Matrix elementMatrix = (element as EldaLix.SVG.SVGTransformableElement).Transform.FinalMatrix.GetGDIMatrix())
                    {
                        if (elementMatrix.Elements[0] > 1 || elementMatrix.Elements[3] > 1)
                        {
                            float strokeWidth = 1;
                            EldaLix.SVG.DataType.SVGNumber strokeWidthValue = (element as EldaLix.SVG.SVGTransformableElement).GetPresentationValues().Width;
                            strokeWidth = strokeWidthValue.Value;

                            if (strokeWidth == 0)
                            {
                                strokeWidth = 1;
                            }

                            // The stroke width is divided by the larger scale entry and stored in
                            // attribute 1596. For a width of 4 under scale(2,3) that gives 4 / 3 ≈
                            // 1.333. A width of 0 is first treated as 1, giving 1 / 3.
                            float scale = (float)Math.Max(elementMatrix.Elements[0], elementMatrix.Elements[3]);
                            strokeWidth = strokeWidth / scale;

                            element.SetSvgAttribute(Resources2.StringTable.GetLiteral(1596), strokeWidth.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        }
                    }
                }
            }

            // Each transformable element reaching this point is appended to target, followed by a
            // text node (literal 998), and attribute 898 is removed from it. Elements that are not
            // transformable are still processed above but are not appended.
            if (element is EldaLix.SVG.SVGTransformableElement)
            {
                target.AppendChildNode(element);
                target.AppendChildNode(svgDocument.CreateTextNode(Resources2.StringTable.GetLiteral(998)));
                element.RemoveSvgAttribute(Resources2.StringTable.GetLiteral(898));

                transformable = element as EldaLix.SVG.SVGTransformableElement;

                // Start and end markers go into references behind a Contains check. A marker
                // shared by many elements is therefore listed once and later copied once into the
                // defs block.
                if (transformable.MarkerStart != null && !references.Contains(transformable.MarkerStart)) references.Add(transformable.MarkerStart);
                if (transformable.MarkerEnd != null && !references.Contains(transformable.MarkerEnd)) references.Add(transformable.MarkerEnd);

                // A use element adds the element its instance root corresponds to, with the same
                // duplicate check, so the exported use can still find its target.
                if (element is EldaLix.SVG.DocumentStructure.SVGUseElement)
                {
                    useElement = element as EldaLix.SVG.DocumentStructure.SVGUseElement;
                    if (useElement.InstanceRoot != null && useElement.InstanceRoot.CorrespondingElement != null &&
                        !references.Contains(useElement.InstanceRoot.CorrespondingElement)) references.Add(useElement.InstanceRoot.CorrespondingElement);
                }
            }
        }

        /// <summary>
        /// Returns null when there is no valid document. That check runs before recording is
        /// touched, so nothing needs restoring on that path. allElements chooses the root's
        /// children over the selection; asPath chooses one merged path element over a container of
        /// rebuilt elements; wrapInRoot places the result inside a childless copy of the root.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal EldaLix.SVG.SVGElement BuildExportElement(bool allElements, bool asPath, bool wrapInRoot)
        {
            if (svgDocument == null || !svgDocument.IsValid())
            {
                return null;
            }

            // The current recording state is saved and recording is switched off, so the attribute
            // edits and node inserts made while building happen with it off. The saved state is
            // put back just before the return at the end.
            bool wasRecording = svgDocument.IsRecording();
            svgDocument.SetRecording(false);
            EldaLix.SVG.SVGElement result = null;

            if (asPath)
            {
                // Path mode creates one element named by literal 906 in the document's prefix and
                // namespace. Its attribute 2912 receives the concatenated path data of every
                // chosen element.
                result = svgDocument.CreateElement(svgDocument.Prefix, Resources2.StringTable.GetLiteral(906),
                    svgDocument.NamespaceURI) as EldaLix.SVG.SVGElement;

                EldaLix.SVG.SVGElementCollection elements = svgDocument.RootElement.ChildElements;

                if (!allElements)
                {
                    elements = svgDocument.GetSelection();
                }

                // The builder starts with room for 1000 characters and grows as more path data is
                // appended.
                System.Text.StringBuilder pathData = new System.Text.StringBuilder(1000);

                for (int index = 0; index < elements.Count; index++)
                {
                    // Each element is cloned before AppendPathData runs, because that method
                    // rewrites group children's transform text and transforms path segments in
                    // place.
                    AppendPathData(elements[index].Clone() as EldaLix.SVG.SVGElement, pathData);
                }

                result.SetSvgAttribute(Resources2.StringTable.GetLiteral(2912), pathData.ToString());
            }
            else
            {
                // Container mode creates an element named by literal 2918. Each chosen element is
                // cloned and rebuilt into it by TransformElementTree, and all of them share one
                // references collection.
                result = svgDocument.CreateElement(svgDocument.Prefix, Resources2.StringTable.GetLiteral(2918),
                    svgDocument.NamespaceURI) as EldaLix.SVG.SVGElement;
                EldaLix.SVG.SVGElementCollection elements = svgDocument.RootElement.ChildElements;

                if (!allElements)
                {
                    elements = svgDocument.GetSelection();
                }

                EldaLix.SVG.SVGElementCollection references = new EldaLix.SVG.SVGElementCollection();

                for (int index = 0; index < elements.Count; index++)
                {
                    TransformElementTree(result, (elements[index].Clone() as EldaLix.SVG.SVGElement), references);
                }

                // A defs element (literal 2384) is added only when markers or use targets were
                // found. Because the two prepends run in this order, the container's children
                // become text, defs, text, then the rebuilt elements. Inside defs, a text node
                // comes first and each cloned reference is followed by another one.
                if (references.Count > 0)
                {
                    EldaLix.SVG.SVGElement defs = svgDocument.CreateElement(svgDocument.Prefix, Resources2.StringTable.GetLiteral(2384),
                    svgDocument.NamespaceURI) as EldaLix.SVG.SVGElement;

                    result.PrependChildNode(defs);
                    result.PrependChildNode(svgDocument.CreateTextNode(Resources2.StringTable.GetLiteral(998)));
                    result.InsertChildNodeAfter(svgDocument.CreateTextNode(Resources2.StringTable.GetLiteral(998)), defs);
                    defs.AppendChildNode(svgDocument.CreateTextNode(Resources2.StringTable.GetLiteral(998)));

                    for (int referenceIndex = 0; referenceIndex < references.Count; referenceIndex++)
                    {
                        EldaLix.SVG.SVGElement reference = references[referenceIndex];
                        // Each collected reference is cloned and the clone is inserted, so the
                        // collected element itself is not placed into defs.
                        reference = (reference.Clone() as EldaLix.SVG.SVGElement);

                        defs.AppendChildNode(reference);
                        defs.AppendChildNode(svgDocument.CreateTextNode(Resources2.StringTable.GetLiteral(998)));
                    }
                }

                // Attribute 2934 is set to literal 2954 on the container only; path mode does not
                // set it.
                result.SetSvgAttribute(Resources2.StringTable.GetLiteral(2934), Resources2.StringTable.GetLiteral(2954));
            }

            if (wrapInRoot)
            {
                // CloneNode(false) copies the root without its children, so the wrapper holds just
                // the result between two text nodes.
                EldaLix.SVG.SVGElement root = svgDocument.RootElement.CloneNode(false) as EldaLix.SVG.SVGElement;

                if (result != null)
                {
                    root.AppendChildNode(svgDocument.CreateTextNode(Resources2.StringTable.GetLiteral(998)));
                    root.AppendChildNode(result);
                    root.AppendChildNode(svgDocument.CreateTextNode(Resources2.StringTable.GetLiteral(998)));
                }

                result = root;
            }

            svgDocument.SetRecording(wasRecording);
            return result;
        }

        /// <summary>
        /// Appends the outline of one element and its descendants to builder as path-data text,
        /// applying each element's final matrix first. Pieces are appended back to back, with no
        /// separator added here. Checks run in order: group, path, point list, IPathConvertible.
        /// Any other element adds nothing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendPathData(EldaLix.SVG.SVGElement element, System.Text.StringBuilder builder)
        {
            if (element is EldaLix.SVG.DocumentStructure.SVGGElement)
            {
                string groupTransform = element.GetAttribute(Resources2.StringTable.GetLiteral(1522));

                EldaLix.SVG.SVGElementCollection children = (element as EldaLix.SVG.DocumentStructure.SVGGElement).ChildElements;

                for (int index = 0; index < children.Count; index++)
                {
                    // As in TransformElementTree, each child's transform text gets literal 24 and
                    // the group's text appended. The group itself contributes no path data of its
                    // own.
                    if (groupTransform.Trim().Length > 0)
                    {
                        string childTransform = children[index].GetAttribute(Resources2.StringTable.GetLiteral(1522)) +
                            Resources2.StringTable.GetLiteral(24) + groupTransform;

                        children[index].SetSvgAttribute(Resources2.StringTable.GetLiteral(1522), childTransform);
                    }

                    AppendPathData(children[index], builder);
                }

            }
            else if (element is EldaLix.SVG.Paths.SVGPathElement)
            {
                EldaLix.SVG.Paths.SVGPathElement path = element as EldaLix.SVG.Paths.SVGPathElement;

                using (System.Drawing.Drawing2D.Matrix matrix = path.Transform.FinalMatrix.GetGDIMatrix())
                {
                    // Any invertible matrix is applied here, including translations and scales
                    // below 1, unlike the scale-above-1 test in TransformElementTree. A singular
                    // matrix such as scale(0) leaves the segments unchanged.
                    if (matrix.IsInvertible)
                    {
                        path.TransformSegments(matrix);
                    }
                }

                builder.Append(path.PathData.PathString);
            }
            else if (element is EldaLix.SVG.BasicShapes.SVGPointsElement)
            {
                // The points are transformed in the local array returned by GetGDIPoints, under
                // the same invertibility rule as for paths.
                System.Drawing.PointF[] points = (element as EldaLix.SVG.BasicShapes.SVGPointsElement).Points.GetGDIPoints();

                using (System.Drawing.Drawing2D.Matrix matrix = (element as EldaLix.SVG.SVGTransformableElement).Transform.FinalMatrix.GetGDIMatrix())
                {
                    if (matrix.IsInvertible)
                    {
                        matrix.TransformPoints(points);
                    }
                }

                // An empty point list adds nothing. Otherwise the first point starts a subpath and
                // each later point adds a segment; a polygon also gets a closing command. Numbers
                // use invariant-culture formatting.
                if (points.Length > 0)
                {
                    builder.Append(Resources2.StringTable.GetLiteral(2972) + points[0].X.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                        Resources2.StringTable.GetLiteral(24) + points[0].Y.ToString(System.Globalization.CultureInfo.InvariantCulture));
                }

                for (int index = 1; index < points.Length; index++)
                {
                    builder.Append(Resources2.StringTable.GetLiteral(2978) + points[index].X.ToString(System.Globalization.CultureInfo.InvariantCulture) +
                       Resources2.StringTable.GetLiteral(24) + points[index].Y.ToString(System.Globalization.CultureInfo.InvariantCulture));
                }

                if (element is EldaLix.SVG.BasicShapes.SVGPolygonElement)
                {
                    builder.Append(Resources2.StringTable.GetLiteral(2984));
                }
            }
            else if (element is EldaLix.SVG.Interface.IPathConvertible)
            {
                EldaLix.SVG.SVGTransformableElement shape = element as EldaLix.SVG.SVGTransformableElement;

                // Other convertible shapes supply a GDI+ GraphicsPath. It is transformed,
                // converted to text by SVGPathElement.GetPathString and disposed in the outer
                // finally; the matrix is disposed in the inner one.
                System.Drawing.Drawing2D.GraphicsPath graphicsPath = ((shape as global::Drawing.IPathProvider).GPath);

                try
                {
                    System.Drawing.Drawing2D.Matrix matrix = shape.Transform.FinalMatrix.GetGDIMatrix();
                    try
                    {
                        if (matrix.IsInvertible)
                        {
                            graphicsPath.Transform(matrix);
                        }
                    }
                    finally
                    {
                        if (matrix != null) matrix.Dispose();
                    }

                    builder.Append(EldaLix.SVG.Paths.SVGPathElement.GetPathString(graphicsPath));
                }
                finally
                {
                    if (graphicsPath != null) graphicsPath.Dispose();
                }
            }
        }

        /// <summary>
        /// Reads a pixel from the back buffer. When no buffer exists yet, the view is rendered
        /// first with RefreshView(false). The location is used directly as buffer coordinates.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal Color GetPixelColor(Point location)
        {
            if (BackBuffer == null)
            {
                RefreshView(false);
            }

            return BackBuffer.GetPixel(location.X, location.Y);
        }

        /// <summary>
        /// Resets only the active tool, when one is set; nothing else is cleared here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void ResetRenderState()
        {
            if (ActiveTool != null)
            {
                ActiveTool.Reset();
            }
        }

        /// <summary>
        /// Content is made visible before base.OnGotFocus raises GotFocus, so GotFocus handlers
        /// already see it shown.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnGotFocus(System.EventArgs e)
        {
            SetContentVisible(true);

            base.OnGotFocus(e);
        }

        /// <summary>
        /// Losing focus also makes the content visible, the same as gaining it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnLostFocus(System.EventArgs e)
        {
            SetContentVisible(true);

            base.OnLostFocus(e);
        }

        /// <summary>
        /// The event carries no position, so the element is looked up at the current cursor
        /// position converted to client coordinates. A handler that clears Bubble stops
        /// base.OnDoubleClick, so DoubleClick is not raised. With no element under the cursor, base
        /// is called without raising ElementClick.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnDoubleClick(System.EventArgs e)
        {
            EldaLix.SVG.SVGElement element = GetElementAtLocation(this.PointToClient(System.Windows.Forms.Control.MousePosition));

            if (element != null)
            {
                ElementClickEventArgs args = new ElementClickEventArgs(element, MouseClickType.DoubleClick, System.Windows.Forms.Control.MouseButtons);
                OnElementClick(args);

                if (!args.Bubble)
                {
                    return;
                }
            }

            base.OnDoubleClick(e);
        }

        /// <summary>
        /// Each property-grid edit commits the pending undo records and repaints the control. It
        /// does nothing when no document is loaded.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnPropertyValueChanged(object sender, System.Windows.Forms.PropertyValueChangedEventArgs e)
        {
            if (svgDocument == null)
            {
                return;
            }
            svgDocument.CommitUndoRecords();
            this.Invalidate();
        }

        /// <summary>
        /// Acts on the current selection only. Each item is cast to SVGTransformableElement; an
        /// item that is not one becomes null and is skipped by ApplyTransform. No extra matrix is
        /// passed, so only each element's current area is invalidated.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void ApplyTransformToAllElements()
        {
            EldaLix.SVG.SVGElementCollection selection = svgDocument.GetSelection();
            if (selection.Count > 0)
            {
                for (int index = 0; index < selection.Count; index++)
                {
                    ApplyTransform(this, selection[index] as EldaLix.SVG.SVGTransformableElement, null, System.Drawing.Drawing2D.MatrixOrder.Append);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void ApplyElementTransform(System.Windows.Forms.Control control, EldaLix.SVG.SVGTransformableElement element)
        {
            ApplyTransform(control, element, null, System.Drawing.Drawing2D.MatrixOrder.Append);
        }

        /// <summary>
        /// The only effect shown is a repaint request through InvalidateElementBounds; the element
        /// itself is not changed here. matrix may be null; when it is not, order says whether it is
        /// applied before or after the element's own matrix.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void ApplyTransform(System.Windows.Forms.Control control, EldaLix.SVG.SVGTransformableElement element, 
            System.Drawing.Drawing2D.Matrix matrix, System.Drawing.Drawing2D.MatrixOrder order)
        {
            if (element == null)
            {
                return;
            }
            InvalidateElementBounds(control, element, matrix, order);
        }

        /// <summary>
        /// Invalidates on control the area covered by an element's shadow and its markers. Elements
        /// that do not provide a GraphicsPath are ignored, and so are elements whose render state
        /// is not enabled.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InvalidateElementBounds(System.Windows.Forms.Control control, EldaLix.SVG.SVGTransformableElement element, 
            System.Drawing.Drawing2D.Matrix matrix, System.Drawing.Drawing2D.MatrixOrder order)
        {
            if (!(element is global::Drawing.IPathProvider))
            {
                return;
            }

            // Only an element drawn with a shadow has a shadow area to invalidate. Its cloned path
            // is moved by the element matrix, then by the optional extra matrix in the given
            // order, then by the shadow offset, so the invalidated area matches where the shadow
            // is drawn.
            if (element.GetRenderState().Enabled)
            {
                using (System.Drawing.Drawing2D.GraphicsPath path = (element as global::Drawing.IPathProvider).GPath.Clone() as System.Drawing.Drawing2D.GraphicsPath)
                {
                    using (System.Drawing.Drawing2D.Matrix transform = GetElementMatrix(element))
                    {
                        if (matrix != null)
                        {
                            transform.Multiply(matrix, order);
                        }

                        transform.Translate((float)element.GetRenderState().OffsetX, (float)element.GetRenderState().OffsetY);
                        path.Transform(transform);
                    }

                    System.Drawing.RectangleF bounds = path.GetBounds();
                    // Rectangle.Ceiling rounds each value up, and the area is then grown by 2
                    // pixels on every side. Bounds (10.2, 5.5, 20, 10) become (11, 6, 20, 10) and
                    // are invalidated as (9, 4, 24, 14).
                    System.Drawing.Rectangle rect = System.Drawing.Rectangle.Ceiling(bounds);
                    control.Invalidate(new System.Drawing.Rectangle(rect.X - 2, rect.Y - 2, rect.Width + 4, rect.Height + 4));

                    if (element.SupportMarker)
                    {
                        // The marker matrix holds only the shadow offset and the optional extra
                        // matrix, not the element matrix used for the path above. Both the start
                        // and end markers are passed to InvalidateMarker with it.
                        using (System.Drawing.Drawing2D.Matrix markerMatrix = new System.Drawing.Drawing2D.Matrix())
                        {
                            markerMatrix.Translate((float)element.GetRenderState().OffsetX, (float)element.GetRenderState().OffsetY);
                            
                            if (matrix != null)
                            {
                                markerMatrix.Multiply(matrix, order);
                            }

                            EldaLix.SVG.ClipAndMask.SVGMarkerElement marker = element.MarkerStart;

                            InvalidateMarker(marker, markerMatrix, System.Drawing.Drawing2D.MatrixOrder.Append);

                            marker = element.MarkerEnd;

                            InvalidateMarker(marker, markerMatrix, System.Drawing.Drawing2D.MatrixOrder.Append);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raises SelectionChanged2 only when it has subscribers and the selection's IsChanged flag
        /// is set. The flag is cleared before the event is raised. With no subscribers the flag
        /// stays set, so a later call made after a handler is attached still reports the change.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected virtual void OnSelectionChange()
        {
            if (SelectionChanged2 != null && svgDocument.GetSelection().IsChanged)
            {
                svgDocument.GetSelection().IsChanged = false;
                SelectionChanged2(this, System.EventArgs.Empty);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void OnScaleChanged2(string scale)
        {
            // Runs only when ScaleChanged3 has subscribers, and switches IME mode on before the
            // event is raised.
            if (ScaleChanged3 != null)
            {
                ImeMode = System.Windows.Forms.ImeMode.On;
                // The tools are told through ScaleChanged3, the event they subscribe to; the
                // entered string is the value, with no attribute name and no element.
                ScaleChanged3(this, new global::EventArguments.ElementValueEventArgs(string.Empty, scale));
            }
        }

        /// <summary>
        /// Handles node removal from the XML document. A removed node that provides a GraphicsPath
        /// is dropped from ConnectionTargets and ConnectionSources, each guarded by Contains, and
        /// is then passed to SelectElement. Other nodes, such as text nodes, are ignored.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnNodeRemoved(object sender, System.Xml.XmlNodeChangedEventArgs e)
        {
            global::Drawing.IPathProvider pathProvider = e.Node as global::Drawing.IPathProvider;

            if (pathProvider != null)
            {
                if (ConnectionTargets.Contains((EldaLix.SVG.SVGElement)pathProvider))
                {
                    ConnectionTargets.Remove((EldaLix.SVG.SVGElement)pathProvider);
                }

                if (ConnectionSources.Contains((EldaLix.SVG.SVGElement)pathProvider))
                {
                    ConnectionSources.Remove((EldaLix.SVG.SVGElement)pathProvider);
                }

                SelectElement(pathProvider);
            }
        }

        /// <summary>
        /// Invokes elementClickHandler directly when it is set. OnDoubleClick reads the Bubble flag
        /// on the same args after this returns.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected virtual void OnElementClick(ElementClickEventArgs e)
        {
            if (elementClickHandler != null)
            {
                elementClickHandler(this, e);
            }
        }

        /// <summary>
        /// Fills bounds with copies of image starting at its top-left corner. A zero-size image
        /// returns early, which also avoids dividing by zero. Counts round up: bounds 250 wide with
        /// a 100-wide image gives ceil(2.5) = 3 columns at X offsets 0, 100 and 200, so the last
        /// column runs 50 pixels past the right edge unless the Graphics clip cuts it. Zero-size
        /// bounds draw nothing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void DrawTiledImage(System.Drawing.Graphics graphics, System.Drawing.Image image, System.Drawing.Rectangle bounds)
        {
            if (image == null || image.Width == 0 || image.Height == 0)
            {
                return;
            }

            int columns = (int)Math.Ceiling(bounds.Width / (float)image.Width);
            int rows = (int)Math.Ceiling(bounds.Height / (float)image.Height);

            for (int column = 0; column < columns; column++)
            {
                for (int row = 0; row < rows; row++)
                {
                    graphics.DrawImage(image, bounds.X + column * image.Width, bounds.Y + row * image.Height);
                }
            }
        }

        /// <summary>
        /// Maps each name, lowercased and trimmed, to protectType in elementsByName. For example, "
        /// Rect " is stored under "rect". When a name appears twice, the later entry replaces the
        /// earlier one, both within one call and across calls.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void SetProtectTypes(string[] names, ProtectType protectType)
        {
            for (int index = 0; index < names.Length; index++)
            {
                string name = names[index];
                elementsByName[name.ToLower().Trim()] = protectType;
            }
        }

        /// <summary>
        /// Looks up the element's name with the same lowercase-and-trim normalisation as
        /// SetProtectTypes, so "Rect" and " rect " find one entry. A name not in the table falls
        /// back to protectionMode, and a null element gives ProtectType.None.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal ProtectType GetProtectType(EldaLix.SVG.SVGElement element)
        {
            if (element == null)
            {
                return ProtectType.None;
            }

            string name = element.Name;

            if (elementsByName.ContainsKey(name.ToLower().Trim()))
            {
                return (ProtectType)elementsByName[name.ToLower().Trim()];
            }

            return protectionMode;
        }

        /// <summary>
        /// Returns true when ElementConnect has no subscribers, so connecting is allowed by
        /// default. With several subscribers, the multicast call returns only the last handler's
        /// result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool RaiseElementConnect(ElementConnectEventArgs args)
        {
            return (ElementConnect == null || ElementConnect(this, args));
        }

        /// <summary>
        /// Packs the request into ElementConnectEventArgs and returns whatever RaiseElementConnect
        /// decides.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool RequestConnect(EldaLix.SVG.SVGTransformableElement element, int x, int y, ConnectionTargetType targetType, EldaLix.SVG.BasicShapes.SVGBranchElement branch)
        {
            return RaiseElementConnect(new ElementConnectEventArgs(element, x, y, targetType, branch));
        }

        /// <summary>
        /// Wraps the array in an SVGElementCollection and passes it to InvalidateElements; that
        /// call is the whole effect shown here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void SetElements(EldaLix.SVG.SVGElement[] elements)
        {
            EldaLix.SVG.SVGElementCollection collection = new EldaLix.SVG.SVGElementCollection(elements);
            InvalidateElements(collection);
        }
    }
}
