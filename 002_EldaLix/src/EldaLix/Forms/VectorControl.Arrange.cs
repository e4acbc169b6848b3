/*
 * Implements the align, distribute and match-size commands of the vector editing control by
 * passing translation or scale matrices for selected path elements to TransformElement. Each
 * worker measures an element by copying or cloning its GPath, applying GetElementMatrix to the
 * copy and reading the bounding box, so the element's own path is never changed here. Elements
 * that are not path providers, or whose paths have fewer than two points, are skipped; in
 * ResizeElements this check covers every element but the first. Each worker invalidates the
 * selection, saves the document's recording flag, forces recording on while elements change,
 * restores the flag and then calls CommitUndoRecords. The public Distribute and AdjustElementsSize
 * run their workers through the document's DoAction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using EldaLix.SVG.Document;
using EldaLix.SVG;
using System.Drawing.Imaging;
using Drawing;

namespace EldaLix.Forms
{
    public partial class VectorControl : ScrollableControl
    {
        /// <summary>
        /// Moves each selected path element so that one edge or centre of its box matches the same
        /// edge or centre of the selection outline. The target box comes from outlinePath
        /// transformed by ViewMatrix, and each element's box from its GPath transformed by
        /// GetElementMatrix. Only translations are applied, so element sizes never change here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AlignElements(AlignElementsType alignType)
        {
            // Needs at least two selected elements and an outline with two or more points.
            // Otherwise the method returns before the recording flag is touched, so no undo
            // records are committed.
            if (this.svgDocument.GetSelection().Count <= 1 || this.outlinePath == null || this.outlinePath.PointCount < 2)
            {
                return;
            }
            if (this.ActiveTool != null)
            {
                this.ActiveTool.ResetState();
            }
            // The outline is cloned so that the Transform and Flatten calls below change only the
            // copy. Both using blocks dispose their paths when the method ends, including on an
            // early continue.
            using (GraphicsPath outline = this.outlinePath.Clone() as GraphicsPath)
            {
                using (GraphicsPath elementPath = new GraphicsPath())
                {
                    outline.Transform(this.ViewMatrix);
                    // Bounds are read after curves are flattened into line segments. Element boxes
                    // below are measured the same way, so both sides of every offset come from
                    // flattened paths.
                    outline.Flatten();
                    this.InvalidateSelection();
                    RectangleF bounds = outline.GetBounds();
                    // The previous recording flag is kept here and put back after the loop, just
                    // before CommitUndoRecords.
                    bool recording = this.svgDocument.IsRecording();
                    this.svgDocument.SetRecording(true);
                    // Every element is compared against the same outline bounds, which are
                    // computed once before the loop and are not updated as elements move.
                    for (int i = 0; i < this.svgDocument.GetSelection().Count; i++)
                    {
                        IPathProvider provider = this.svgDocument.GetSelection()[i] as IPathProvider;
                        // Non-path elements, null paths and paths with fewer than two points are
                        // skipped and keep their position.
                        if (provider == null || provider.GPath == null || provider.GPath.PointCount <= 1)
                        {
                            continue;
                        }
                        // elementPath is scratch space reused for each element. Reset clears the
                        // previous element's points before the current GPath is appended, so
                        // transforming it leaves the element's own path untouched.
                        elementPath.Reset();
                        elementPath.AddPath(provider.GPath, false);
                        if (elementPath.PointCount < 2)
                        {
                            continue;
                        }
                        // This cast throws InvalidCastException if a path provider in the
                        // selection is not an SVGTransformableElement.
                        SVGTransformableElement element = (SVGTransformableElement)provider;
                        elementPath.Transform(this.GetElementMatrix(element));
                        elementPath.Flatten();
                        RectangleF elementBounds = elementPath.GetBounds();
                        float offsetX = 0f;
                        float offsetY = 0f;
                        // Each offset is the target minus the element value, so positive values
                        // move right or down. Example for Top: an outline Top of 10 and an element
                        // Top of 25 give offsetY = -15, moving the element up 15 units. Any type
                        // not listed leaves both offsets at 0, so nothing moves.
                        switch (alignType)
                        {
                            case AlignElementsType.Top:
                                offsetY = bounds.Top - elementBounds.Top;
                                break;
                            case AlignElementsType.Bottom:
                                offsetY = bounds.Bottom - elementBounds.Bottom;
                                break;
                            case AlignElementsType.Left:
                                offsetX = bounds.Left - elementBounds.Left;
                                break;
                            case AlignElementsType.Right:
                                offsetX = bounds.Right - elementBounds.Right;
                                break;
                            // Matches vertical midpoints. Example: an outline with Top 0 and
                            // Height 100 has its middle at 50, and an element with Top 70 and
                            // Height 20 has its middle at 80, so offsetY = -30.
                            case AlignElementsType.VerticalCenter:
                                offsetY = (bounds.Top + bounds.Height / 2f) - (elementBounds.Top + elementBounds.Height / 2f);
                                break;
                            // Matches horizontal midpoints. Example: an outline with Left 0 and
                            // Width 200 has its middle at 100, and an element with Left 10 and
                            // Width 40 has its middle at 30, so offsetX = 70.
                            case AlignElementsType.HorizontalCenter:
                                offsetX = (bounds.Left + bounds.Width / 2f) - (elementBounds.Left + elementBounds.Width / 2f);
                                break;
                        }
                        // An element that already lines up gets no TransformElement call.
                        if (offsetX != 0 || offsetY != 0)
                        {
                            // The matrix is a pure translation: identity scale, with offsetX and
                            // offsetY as the translation terms.
                            this.TransformElement(element, new Matrix(1f, 0f, 0f, 1f, (float)offsetX, (float)offsetY));
                        }
                    }
                    // HasHitElement is set even when no element moved or every element was
                    // skipped.
                    this.HasHitElement = true;
                    this.svgDocument.SetRecording(recording);
                    this.svgDocument.CommitUndoRecords();
                }
            }
        }
        /// <summary>
        /// Runs DistributeElements inside the document's DoAction, passing true as the second
        /// argument. The delegate captures the requested type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Distribute(DistributeType type)
        {
            this.svgDocument.DoAction(delegate
            {
                this.DistributeElements(type);
            }, true);
        }
        /// <summary>
        /// Spaces three or more selected path elements evenly along one axis. For each usable
        /// element it records one coordinate (an edge or a centre, depending on the type), the
        /// element itself and its size along that axis. It sorts them by coordinate, leaves the
        /// first and last elements in place and translates each element in between to firstPosition
        /// + step * index.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DistributeElements(DistributeType distributeType)
        {
            // With fewer than three selected elements there is nothing between the two ends to
            // move, so the method returns before recording is touched.
            if (this.svgDocument.GetSelection().Count < 3)
            {
                return;
            }
            if (this.ActiveTool != null)
            {
                this.ActiveTool.ResetState();
            }
            // arrayList collects the elements, arrayList2 their coordinates and arrayList3 their
            // sizes. The three lists stay index-aligned because each usable element adds to all
            // three in the same step.
            SVGElementCollection sVGElementList = this.GetDocument().GetSelection();
            bool autoUpdate = this.svgDocument.IsRecording();
            this.svgDocument.SetRecording(true);
            ArrayList arrayList = new ArrayList();
            ArrayList arrayList2 = new ArrayList();
            // These arrays are filled only inside a case that finds at least three usable
            // elements. Otherwise they stay null and are never read.
            SVGElement[] values = null;
            float[] positions = null;
            float[] keys = null;
            float[] sizes = null;
            float firstPosition = 0f;
            float step = 0f;
            this.InvalidateSelection();
            ArrayList arrayList3 = new ArrayList();
            switch (distributeType)
            {
                case DistributeType.Top:
                    {
                        for (int i = 0; i < sVGElementList.Count; i++)
                        {
                            IPathProvider sVGPath = sVGElementList[i] as IPathProvider;
                            // Only path providers whose path has at least two points are counted,
                            // so the count checked after the loop can be smaller than the
                            // selection count.
                            if (sVGPath != null && sVGPath.GPath != null && sVGPath.GPath.PointCount > 1)
                            {
                                // The clone takes the element matrix and is flattened, so the
                                // element's own GPath keeps its points.
                                using (GraphicsPath graphicsPath = sVGPath.GPath.Clone() as GraphicsPath)
                                {
                                    graphicsPath.Transform(this.GetElementMatrix(sVGPath as SVGTransformableElement));
                                    graphicsPath.Flatten();
                                    RectangleF bounds = graphicsPath.GetBounds();
                                    // For Top, the coordinate is the box's top edge and the size
                                    // is its height.
                                    arrayList2.Add(bounds.Top);
                                    arrayList.Add(sVGPath);
                                    arrayList3.Add(bounds.Height);
                                }
                            }
                        }
                        // If skipping leaves fewer than three usable elements, nothing moves.
                        // Recording is still restored and undo records are still committed after
                        // the switch.
                        if (arrayList.Count >= 3)
                        {
                            values = new SVGElement[arrayList.Count];
                            arrayList.CopyTo(values, 0);
                            positions = new float[arrayList2.Count];
                            arrayList2.CopyTo(positions, 0);
                            // keys has to be cloned before positions is sorted, so that it still
                            // holds the unsorted coordinates in the same order as sizes.
                            keys = (float[])positions.Clone();
                            sizes = new float[arrayList3.Count];
                            arrayList3.CopyTo(sizes);
                            // Sorts the elements by position, with positions as the keys. After this,
                            // positions[i] is the position of values[i].
                            Array.Sort<float, SVGElement>(positions, values);
                            // keys is a copy of the unsorted positions. Sorting it together with
                            // sizes puts the sizes into the same position order as positions.
                            Array.Sort<float, float>(keys, sizes);
                            firstPosition = positions[0];
                            // step is the even gap between the smallest and largest coordinate.
                            // Example: sorted tops 0, 10 and 40 give step = (40 - 0) / 2 = 20.
                            step = (positions[positions.Length - 1] - positions[0]) / (float)(positions.Length - 1);
                            // Finds runs of elements that share exactly the same position. Within
                            // each run, the elements are ordered by their sizes in sizes. At
                            // the start of the list the order is then reversed.
                            for (int j = 0; j < values.Length; j++)
                            {
                                float runPosition = positions[j];
                                int k = j + 1;
                                while (k < values.Length)
                                {
                                    float nextPosition = positions[k];
                                    if (nextPosition != runPosition)
                                    {
                                        if (k - 1 > j)
                                        {
                                            // Reordering values inside a run keeps
                                            // positions[j..k-1] correct for the new order, because
                                            // every coordinate in the run is the same. sizes is
                                            // reordered in the same range.
                                            Array.Sort<float, SVGElement>(sizes, values, j, k - j);
                                            if (j == 0)
                                            {
                                                // Example: three elements tied at the smallest top,
                                                // with heights 5, 20 and 10, become 5, 10, 20 and
                                                // then 20, 10, 5. The tallest ends up at index 0,
                                                // which the moving loop below never shifts.
                                                Array.Reverse(values, j, k - j);
                                            }
                                        }
                                        // Setting j to k - 1 lets the for loop's j++ start the
                                        // next run at k, the first element with a different
                                        // coordinate.
                                        j = k - 1;
                                        break;
                                    }
                                    else
                                    {
                                        k++;
                                    }
                                }
                            }
                            // Index 0 and the last index are skipped, so the two outer elements
                            // anchor the spread. Example with tops 0, 10 and 40 and a step of 20:
                            // index 1 gets dy = 0 + 20 * 1 - 10 = 10, which moves it from 10 to
                            // 20.
                            for (int l = 1; l < values.Length - 1; l++)
                            {
                                SVGTransformableElement sVGTransformableElement = (SVGTransformableElement)values[l];
                                // For Top, only the vertical translation is set, so horizontal
                                // positions do not change.
                                this.TransformElement(sVGTransformableElement, new Matrix(1f, 0f, 0f, 1f, 0f, firstPosition + step * (float)l - positions[l]));
                            }
                        }
                        break;
                    }
                // Bottom uses each box's bottom edge as the coordinate and its height as the size.
                // Sorting, tie handling and the vertical moves follow the Top case.
                case DistributeType.Bottom:
                    {
                        for (int m = 0; m < sVGElementList.Count; m++)
                        {
                            IPathProvider sVGPath2 = sVGElementList[m] as IPathProvider;
                            if (sVGPath2 != null && sVGPath2.GPath != null && sVGPath2.GPath.PointCount > 1)
                            {
                                using (GraphicsPath graphicsPath2 = sVGPath2.GPath.Clone() as GraphicsPath)
                                {
                                    graphicsPath2.Transform(this.GetElementMatrix(sVGPath2 as SVGTransformableElement));
                                    graphicsPath2.Flatten();
                                    RectangleF bounds2 = graphicsPath2.GetBounds();
                                    // Bottom is Top + Height, so two elements with equal tops but
                                    // different heights get different coordinates here.
                                    arrayList2.Add(bounds2.Bottom);
                                    arrayList.Add(sVGPath2);
                                    arrayList3.Add(bounds2.Height);
                                }
                            }
                        }
                        if (arrayList.Count >= 3)
                        {
                            values = new SVGElement[arrayList.Count];
                            arrayList.CopyTo(values, 0);
                            positions = new float[arrayList2.Count];
                            arrayList2.CopyTo(positions, 0);
                            keys = (float[])positions.Clone();
                            sizes = new float[arrayList3.Count];
                            arrayList3.CopyTo(sizes);
                            Array.Sort<float, SVGElement>(positions, values);
                            Array.Sort<float, float>(keys, sizes);
                            firstPosition = positions[0];
                            step = (positions[positions.Length - 1] - positions[0]) / (float)(positions.Length - 1);
                            for (int j = 0; j < values.Length; j++)
                            {
                                float runPosition = positions[j];
                                int k = j + 1;
                                while (k < values.Length)
                                {
                                    float nextPosition = positions[k];
                                    if (nextPosition != runPosition)
                                    {
                                        if (k - 1 > j)
                                        {
                                            Array.Sort<float, SVGElement>(sizes, values, j, k - j);
                                            if (j == 0)
                                            {
                                                Array.Reverse(values, j, k - j);
                                            }
                                        }
                                        j = k - 1;
                                        break;
                                    }
                                    else
                                    {
                                        k++;
                                    }
                                }
                            }
                            // These lines recompute firstPosition and step from the same positions array, which was
                            // not changed, so they give the same values as before.
                            firstPosition = positions[0];
                            step = (positions[positions.Length - 1] - positions[0]) / (float)(positions.Length - 1);
                            for (int l = 1; l < values.Length - 1; l++)
                            {
                                SVGTransformableElement sVGTransformableElement2 = (SVGTransformableElement)values[l];
                                // Example: bottoms 30, 35 and 90 give step 30, so the middle
                                // element moves by 30 + 30 - 35 = 25.
                                this.TransformElement(sVGTransformableElement2, new Matrix(1f, 0f, 0f, 1f, 0f, firstPosition + step * (float)l - positions[l]));
                            }
                        }
                        break;
                    }
                // Left works on the x axis. Left edges are the coordinates, widths are the sizes,
                // and the move goes into the matrix's x translation.
                case DistributeType.Left:
                    {
                        for (int n = 0; n < sVGElementList.Count; n++)
                        {
                            IPathProvider sVGPath3 = sVGElementList[n] as IPathProvider;
                            if (sVGPath3 != null && sVGPath3.GPath != null && sVGPath3.GPath.PointCount > 1)
                            {
                                using (GraphicsPath graphicsPath3 = sVGPath3.GPath.Clone() as GraphicsPath)
                                {
                                    graphicsPath3.Transform(this.GetElementMatrix(sVGPath3 as SVGTransformableElement));
                                    graphicsPath3.Flatten();
                                    RectangleF bounds3 = graphicsPath3.GetBounds();
                                    arrayList2.Add(bounds3.Left);
                                    arrayList.Add(sVGPath3);
                                    arrayList3.Add(bounds3.Width);
                                }
                            }
                        }
                        if (arrayList.Count >= 3)
                        {
                            values = new SVGElement[arrayList.Count];
                            arrayList.CopyTo(values, 0);
                            positions = new float[arrayList2.Count];
                            arrayList2.CopyTo(positions, 0);
                            keys = (float[])positions.Clone();
                            sizes = new float[arrayList3.Count];
                            arrayList3.CopyTo(sizes);
                            Array.Sort<float, SVGElement>(positions, values);
                            Array.Sort<float, float>(keys, sizes);
                            firstPosition = positions[0];
                            step = (positions[positions.Length - 1] - positions[0]) / (float)(positions.Length - 1);
                            for (int j = 0; j < values.Length; j++)
                            {
                                float runPosition = positions[j];
                                int k = j + 1;
                                while (k < values.Length)
                                {
                                    float nextPosition = positions[k];
                                    if (nextPosition != runPosition)
                                    {
                                        if (k - 1 > j)
                                        {
                                            Array.Sort<float, SVGElement>(sizes, values, j, k - j);
                                            if (j == 0)
                                            {
                                                Array.Reverse(values, j, k - j);
                                            }
                                        }
                                        j = k - 1;
                                        break;
                                    }
                                    else
                                    {
                                        k++;
                                    }
                                }
                            }
                            for (int l = 1; l < values.Length - 1; l++)
                            {
                                SVGTransformableElement sVGTransformableElement3 = (SVGTransformableElement)values[l];
                                // Example: lefts 5, 50 and 65 give step (65 - 5) / 2 = 30, so the
                                // middle element moves by 5 + 30 - 50 = -15.
                                this.TransformElement(sVGTransformableElement3, new Matrix(1f, 0f, 0f, 1f, firstPosition + step * (float)l - positions[l], 0f));
                            }
                        }
                        break;
                    }
                // Right uses each box's right edge, Left + Width, as the coordinate and the width
                // as the size. Moves are horizontal, as in the Left case.
                case DistributeType.Right:
                    {
                        for (int o = 0; o < sVGElementList.Count; o++)
                        {
                            IPathProvider sVGPath4 = sVGElementList[o] as IPathProvider;
                            if (sVGPath4 != null && sVGPath4.GPath != null && sVGPath4.GPath.PointCount > 1)
                            {
                                using (GraphicsPath graphicsPath4 = sVGPath4.GPath.Clone() as GraphicsPath)
                                {
                                    graphicsPath4.Transform(this.GetElementMatrix(sVGPath4 as SVGTransformableElement));
                                    graphicsPath4.Flatten();
                                    RectangleF bounds4 = graphicsPath4.GetBounds();
                                    arrayList2.Add(bounds4.Right);
                                    arrayList.Add(sVGPath4);
                                    arrayList3.Add(bounds4.Width);
                                }
                            }
                        }
                        if (arrayList.Count >= 3)
                        {
                            values = new SVGElement[arrayList.Count];
                            arrayList.CopyTo(values, 0);
                            positions = new float[arrayList2.Count];
                            arrayList2.CopyTo(positions, 0);
                            keys = (float[])positions.Clone();
                            sizes = new float[arrayList3.Count];
                            arrayList3.CopyTo(sizes);
                            Array.Sort<float, SVGElement>(positions, values);
                            Array.Sort<float, float>(keys, sizes);
                            firstPosition = positions[0];
                            step = (positions[positions.Length - 1] - positions[0]) / (float)(positions.Length - 1);
                            for (int j = 0; j < values.Length; j++)
                            {
                                float runPosition = positions[j];
                                int k = j + 1;
                                while (k < values.Length)
                                {
                                    float nextPosition = positions[k];
                                    if (nextPosition != runPosition)
                                    {
                                        if (k - 1 > j)
                                        {
                                            Array.Sort<float, SVGElement>(sizes, values, j, k - j);
                                            if (j == 0)
                                            {
                                                Array.Reverse(values, j, k - j);
                                            }
                                        }
                                        j = k - 1;
                                        break;
                                    }
                                    else
                                    {
                                        k++;
                                    }
                                }
                            }
                            for (int l = 1; l < values.Length - 1; l++)
                            {
                                SVGTransformableElement sVGTransformableElement4 = (SVGTransformableElement)values[l];
                                this.TransformElement(sVGTransformableElement4, new Matrix(1f, 0f, 0f, 1f, firstPosition + step * (float)l - positions[l], 0f));
                            }
                        }
                        break;
                    }
                // VerticalCenter uses each box's vertical middle, Y + Height / 2, so a box at Y 10
                // with Height 30 contributes 25. Heights are the sizes, and moves are vertical.
                case DistributeType.VerticalCenter:
                    {
                        for (int p = 0; p < sVGElementList.Count; p++)
                        {
                            IPathProvider sVGPath5 = sVGElementList[p] as IPathProvider;
                            if (sVGPath5 != null && sVGPath5.GPath != null && sVGPath5.GPath.PointCount > 1)
                            {
                                using (GraphicsPath graphicsPath5 = sVGPath5.GPath.Clone() as GraphicsPath)
                                {
                                    graphicsPath5.Transform(this.GetElementMatrix(sVGPath5 as SVGTransformableElement));
                                    graphicsPath5.Flatten();
                                    RectangleF bounds5 = graphicsPath5.GetBounds();
                                    arrayList2.Add(bounds5.Y + bounds5.Height / 2f);
                                    arrayList.Add(sVGPath5);
                                    arrayList3.Add(bounds5.Height);
                                }
                            }
                        }
                        if (arrayList.Count >= 3)
                        {
                            values = new SVGElement[arrayList.Count];
                            arrayList.CopyTo(values, 0);
                            positions = new float[arrayList2.Count];
                            arrayList2.CopyTo(positions, 0);
                            keys = (float[])positions.Clone();
                            sizes = new float[arrayList3.Count];
                            arrayList3.CopyTo(sizes);
                            Array.Sort<float, SVGElement>(positions, values);
                            Array.Sort<float, float>(keys, sizes);
                            firstPosition = positions[0];
                            step = (positions[positions.Length - 1] - positions[0]) / (float)(positions.Length - 1);
                            for (int j = 0; j < values.Length; j++)
                            {
                                float runPosition = positions[j];
                                int k = j + 1;
                                while (k < values.Length)
                                {
                                    float nextPosition = positions[k];
                                    if (nextPosition != runPosition)
                                    {
                                        if (k - 1 > j)
                                        {
                                            Array.Sort<float, SVGElement>(sizes, values, j, k - j);
                                            if (j == 0)
                                            {
                                                Array.Reverse(values, j, k - j);
                                            }
                                        }
                                        j = k - 1;
                                        break;
                                    }
                                    else
                                    {
                                        k++;
                                    }
                                }
                            }
                            firstPosition = positions[0];
                            step = (positions[positions.Length - 1] - positions[0]) / (float)(positions.Length - 1);
                            for (int l = 1; l < values.Length - 1; l++)
                            {
                                SVGTransformableElement sVGTransformableElement5 = (SVGTransformableElement)values[l];
                                this.TransformElement(sVGTransformableElement5, new Matrix(1f, 0f, 0f, 1f, 0f, firstPosition + step * (float)l - positions[l]));
                            }
                        }
                        break;
                    }
                // HorizontalCenter uses each box's horizontal middle, Left + Width / 2, with
                // widths as the sizes and horizontal moves.
                case DistributeType.HorizontalCenter:
                    {
                        for (int q = 0; q < sVGElementList.Count; q++)
                        {
                            IPathProvider sVGPath6 = sVGElementList[q] as IPathProvider;
                            if (sVGPath6 != null && sVGPath6.GPath != null && sVGPath6.GPath.PointCount > 1)
                            {
                                using (GraphicsPath graphicsPath6 = sVGPath6.GPath.Clone() as GraphicsPath)
                                {
                                    graphicsPath6.Transform(this.GetElementMatrix(sVGPath6 as SVGTransformableElement));
                                    graphicsPath6.Flatten();
                                    RectangleF bounds6 = graphicsPath6.GetBounds();
                                    arrayList2.Add(bounds6.Left + bounds6.Width / 2f);
                                    arrayList.Add(sVGPath6);
                                    arrayList3.Add(bounds6.Width);
                                }
                            }
                        }
                        if (arrayList.Count >= 3)
                        {
                            values = new SVGElement[arrayList.Count];
                            arrayList.CopyTo(values, 0);
                            positions = new float[arrayList2.Count];
                            arrayList2.CopyTo(positions, 0);
                            keys = (float[])positions.Clone();
                            sizes = new float[arrayList3.Count];
                            arrayList3.CopyTo(sizes);
                            Array.Sort<float, SVGElement>(positions, values);
                            Array.Sort<float, float>(keys, sizes);
                            firstPosition = positions[0];
                            step = (positions[positions.Length - 1] - positions[0]) / (float)(positions.Length - 1);
                            for (int j = 0; j < values.Length; j++)
                            {
                                float runPosition = positions[j];
                                int k = j + 1;
                                while (k < values.Length)
                                {
                                    float nextPosition = positions[k];
                                    if (nextPosition != runPosition)
                                    {
                                        if (k - 1 > j)
                                        {
                                            Array.Sort<float, SVGElement>(sizes, values, j, k - j);
                                            if (j == 0)
                                            {
                                                Array.Reverse(values, j, k - j);
                                            }
                                        }
                                        j = k - 1;
                                        break;
                                    }
                                    else
                                    {
                                        k++;
                                    }
                                }
                            }
                            for (int l = 1; l < values.Length - 1; l++)
                            {
                                SVGTransformableElement sVGTransformableElement6 = (SVGTransformableElement)values[l];
                                // Example: centres 10, 12 and 50 give step 20, so the middle
                                // element moves by 10 + 20 - 12 = 18.
                                this.TransformElement(sVGTransformableElement6, new Matrix(1f, 0f, 0f, 1f, firstPosition + step * (float)l - positions[l], 0f));
                            }
                        }
                        break;
                    }
            }
            // This point is reached for every type, including when too few usable elements were
            // found or the type matched no case. The saved recording flag is restored before the
            // records are committed.
            this.HasHitElement = true;
            this.svgDocument.SetRecording(autoUpdate);
            this.svgDocument.CommitUndoRecords();
        }
        /// <summary>
        /// Opens connectorLook through ShowDialog with this control as the owner, and discards the
        /// returned result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ExportImage()
        {
            this.connectorLook.ShowDialog(this);
        }
        /// <summary>
        /// Runs ResizeElements inside the document's DoAction, passing true as the second argument.
        /// The delegate captures the requested adjustment.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AdjustElementsSize(ElementSizeAdjustment type)
        {
            this.svgDocument.DoAction(delegate
            {
                this.ResizeElements(type);
            }, true);
        }
        /// <summary>
        /// Scales every other selected path element to match the width, height or both of the first
        /// selected element's box. Each element is scaled about its own top-left corner, so that
        /// corner stays put while the far edges move.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResizeElements(ElementSizeAdjustment adjustment)
        {
            // Needs a reference element plus at least one element to resize.
            if (this.svgDocument.GetSelection().Count < 2)
            {
                return;
            }
            // Index 0 is the reference. It must be a path provider with a non-null path, and the
            // cast below also requires it to be an SVGTransformableElement. Its point count is not
            // checked, unlike the other elements.
            IPathProvider sVGPath = this.svgDocument.GetSelection()[0] as IPathProvider;
            if (sVGPath == null || sVGPath.GPath == null)
            {
                return;
            }
            // Despite its name, empty ends up holding the reference element's bounds, which are
            // assigned inside the using block.
            RectangleF empty = RectangleF.Empty;
            bool autoUpdate = this.svgDocument.IsRecording();
            this.svgDocument.SetRecording(true);
            this.InvalidateSelection();
            bool anyResized = false;
            // The clone is transformed once to measure the reference, then reused as scratch space
            // for each other element. The reference bounds are read before the first Reset clears
            // it.
            using (GraphicsPath graphicsPath = sVGPath.GPath.Clone() as GraphicsPath)
            {
                graphicsPath.Transform(this.GetElementMatrix((SVGTransformableElement)sVGPath));
                // These bounds, like the per-element bounds below, are read without flattening,
                // unlike in the align and distribute code.
                empty = graphicsPath.GetBounds();
                // Starts at 1 because index 0 is the reference.
                for (int i = 1; i < this.svgDocument.GetSelection().Count; i++)
                {
                    sVGPath = (this.svgDocument.GetSelection()[i] as IPathProvider);
                    // The scratch path is cleared even for elements that are then skipped.
                    graphicsPath.Reset();
                    if (sVGPath != null && sVGPath.GPath != null && sVGPath.GPath.PointCount > 1)
                    {
                        graphicsPath.AddPath(sVGPath.GPath, false);
                        graphicsPath.Transform(this.GetElementMatrix((SVGTransformableElement)sVGPath));
                        RectangleF bounds = graphicsPath.GetBounds();
                        SVGTransformableElement sVGTransformableElement = (SVGTransformableElement)sVGPath;
                        // An element whose box already matches the reference in both width and
                        // height is left alone.
                        if (bounds.Width != empty.Width || bounds.Height != empty.Height)
                        {
                            float scaleX = 1f;
                            float scaleY = 1f;
                            // A zero width on either side keeps scaleX at 1 and avoids dividing by
                            // zero, so a vertical line is only scaled in height. Example: a
                            // reference width of 100 and an element width of 50 give scaleX = 2.
                            if (bounds.Width > 0f && empty.Width > 0f)
                            {
                                scaleX = empty.Width / bounds.Width;
                            }
                            if (bounds.Height > 0f && empty.Height > 0f)
                            {
                                scaleY = empty.Height / bounds.Height;
                            }
                            // Height keeps only the vertical factor and Width keeps only the
                            // horizontal one. Any other adjustment scales both axes.
                            if (adjustment == ElementSizeAdjustment.Height)
                            {
                                scaleX = 1f;
                            }
                            else if (adjustment == ElementSizeAdjustment.Width)
                            {
                                scaleY = 1f;
                            }
                            // If the chosen axis already matches, its factor is 1 and no transform
                            // is made.
                            if (scaleX != 1f || scaleY != 1f)
                            {
                                // Translate and Scale use the default prepend order, so the last
                                // call is applied first. Points are shifted to put the box corner
                                // (X, Y) at the origin, scaled, and shifted back. Example: with X
                                // 100 and scaleX 2, a point at 150 goes to 50, then 100, then 200,
                                // while the left edge at 100 stays at 100.
                                Matrix matrix = new Matrix();
                                matrix.Translate(bounds.X, bounds.Y);
                                matrix.Scale(scaleX, scaleY);
                                matrix.Translate(-bounds.X, -bounds.Y);
                                this.TransformElement(sVGTransformableElement, matrix);
                                anyResized = true;
                            }
                        }
                    }
                }
            }
            // Recording is restored and records are committed whether or not any element was
            // scaled.
            this.svgDocument.SetRecording(autoUpdate);
            this.svgDocument.CommitUndoRecords();
            this.HasHitElement = true;
            // ElementsResized and HasHitElement are set even when nothing changed.
            this.ElementsResized = true;
            // Only after a real resize is the outline rebuilt and the selection invalidated again,
            // so the new sizes are redrawn.
            if (anyResized)
            {
                this.RefreshOutline();
                this.InvalidateSelection();
            }
        }
    }
}
