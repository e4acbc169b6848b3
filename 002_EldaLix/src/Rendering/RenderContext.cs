using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Xml;
using App.Session;
using EldaLix.SVG;

namespace Rendering
{
    /// <summary>
    /// The state of one drawing pass: the style snapshots of the elements being drawn (a stack,
    /// pushed and popped as the renderers walk the tree), the matrix from the document's user
    /// space to the device, the areas the pass is limited to, the lists the pass fills for the
    /// canvas, and the display options the renderers honour. The renderers draw on a Graphics
    /// in device space and apply the context's matrices to their paths.
    /// </summary>
    internal class RenderContext : IDisposable
    {
        /// <summary>
        /// One pushed style: the element it belongs to and its snapshot.
        /// </summary>
        private class StyleEntry
        {
            internal SVGStyleable Owner;
            internal SessionState State;

            internal StyleEntry(SVGStyleable owner, SessionState state)
            {
                Owner = owner;
                State = state;
            }
        }

        /// <summary>
        /// One clip path in force: the element it belongs to, the Graphics it clips, the clip the
        /// Graphics had before and the clip path's region.
        /// </summary>
        private class ClipEntry
        {
            internal SVGElement Owner;
            internal Graphics Graphics;
            internal Region SavedClip;
            internal Region Region;

            internal ClipEntry(SVGElement owner, Graphics graphics, Region savedClip, Region region)
            {
                Owner = owner;
                Graphics = graphics;
                SavedClip = savedClip;
                Region = region;
            }
        }

        private SessionState baseState;
        private List<StyleEntry> styles;
        private List<SVGStyleable> elements;
        private Region clipRegion;
        private Region renderingArea;
        private List<ClipEntry> clips;
        private Matrix viewTransform;
        private DisplayOptions displayOptions;
        private SVGElementCollection renderedElements;
        private SVGElementCollection connectableElements;
        private bool collectRenderedElements;
        private bool isFinalPass;

        /// <summary>
        /// A Graphics of each thread that regions are tested against.
        /// </summary>
        [ThreadStatic]
        private static Graphics measureGraphics;

        /// <summary>
        /// Creates a context whose style, before any element is pushed, is the default style of
        /// an element that inherits nothing.
        /// </summary>
        internal RenderContext()
            : this(null)
        {
        }

        /// <summary>
        /// Creates a context whose style, before any element is pushed, is
        /// <paramref name="state"/>; a null state stands for the default style.
        /// </summary>
        internal RenderContext(SessionState state)
        {
            baseState = state ?? new SessionState(true);
            styles = new List<StyleEntry>();
            elements = new List<SVGStyleable>();
            clips = new List<ClipEntry>();
            clipRegion = new Region();
            clipRegion.MakeEmpty();
            renderingArea = new Region();
            viewTransform = new Matrix();
            displayOptions = new DisplayOptions();
        }

        #region Areas and matrices
        /// <summary>
        /// The clip of the clip paths in force, in device coordinates; empty while no clip path
        /// applies. Elements add theirs through ApplyClipPath, and the renderers take them off
        /// again with ResetClip.
        /// </summary>
        internal Region ClipRegion
        {
            get { return clipRegion; }
        }

        /// <summary>
        /// The part of the device the pass draws, for example the rectangle a canvas repaints.
        /// Elements lying wholly outside it are skipped. An empty or infinite area limits
        /// nothing, so a pass that clears it draws every element.
        /// </summary>
        internal Region RenderingArea
        {
            get { return renderingArea; }
        }

        /// <summary>
        /// The matrix from the document's user space to the device. Identity, the default, draws
        /// in user units.
        /// </summary>
        internal Matrix ViewTransform
        {
            get { return viewTransform; }
            set { viewTransform = value != null ? value.Clone() : new Matrix(); }
        }

        /// <summary>
        /// A new matrix from the coordinate space of the container holding the element whose
        /// style is in force to the device: the container's total matrix, the extra matrices set
        /// on it and its ancestors, then <see cref="ViewTransform"/>. A text renderer moves its
        /// glyph paths by the text's own transform and then by this matrix.
        /// </summary>
        internal Matrix Matrix
        {
            get
            {
                SVGTransformableElement container = null;
                if (styles.Count > 0)
                {
                    for (XmlNode node = styles[styles.Count - 1].Owner; node != null; node = node.ParentNode)
                    {
                        if (node is ContainerElement && node is SVGTransformableElement)
                        {
                            container = (SVGTransformableElement)node;
                            break;
                        }
                    }
                }
                Matrix matrix = container != null ? container.GetDeviceMatrix(this) : new Matrix();
                if (container == null)
                {
                    matrix.Multiply(viewTransform, MatrixOrder.Append);
                }
                return matrix;
            }
        }

        /// <summary>
        /// How much a unit length of the element being drawn grows on the device: the square
        /// root of the area scale of the innermost element's matrix to the device, or of
        /// <see cref="ViewTransform"/> when no element is being drawn. Markers scale their
        /// content by it.
        /// </summary>
        internal float GetDeviceScale()
        {
            SVGTransformableElement element = null;
            for (int i = elements.Count - 1; i >= 0 && element == null; i--)
            {
                element = elements[i] as SVGTransformableElement;
            }
            using (Matrix matrix = element != null ? element.GetDeviceMatrix(this) : viewTransform.Clone())
            {
                float[] m = matrix.Elements;
                return (float)Math.Sqrt(Math.Abs(m[0] * m[3] - m[1] * m[2]));
            }
        }

        /// <summary>
        /// Whether the pass draws <paramref name="element"/>: true when the rendering area limits
        /// nothing or when the element's outline, moved to the device, meets the area. An
        /// element without an outline is always drawn.
        /// </summary>
        internal bool IsInRenderingArea(SVGTransformableElement element)
        {
            if (IsUnlimited(renderingArea))
            {
                return true;
            }
            Drawing.IPathProvider provider = element as Drawing.IPathProvider;
            GraphicsPath path = provider != null ? provider.GPath : null;
            if (path == null || path.PointCount == 0)
            {
                return true;
            }
            RectangleF bounds;
            using (GraphicsPath devicePath = (GraphicsPath)path.Clone())
            using (Matrix matrix = element.GetDeviceMatrix(this))
            {
                devicePath.Transform(matrix);
                bounds = devicePath.GetBounds();
            }
            // Strokes, markers and antialiasing reach a little past the outline.
            bounds.Inflate(4f, 4f);
            return renderingArea.IsVisible(bounds);
        }

        /// <summary>
        /// Whether a region limits nothing: it is empty or infinite.
        /// </summary>
        private static bool IsUnlimited(Region region)
        {
            if (measureGraphics == null)
            {
                measureGraphics = Graphics.FromImage(new Bitmap(1, 1));
            }
            return region.IsEmpty(measureGraphics) || region.IsInfinite(measureGraphics);
        }

        /// <summary>
        /// Limits drawing on <paramref name="graphics"/> to <paramref name="region"/> (device
        /// coordinates) on top of its current clip, for the clip path of
        /// <paramref name="owner"/>. The clip the Graphics had before is kept, so that
        /// <see cref="RestoreClip"/> gives it back; a clip the owner set earlier in the pass is
        /// dropped first.
        /// </summary>
        internal void SetClip(Graphics graphics, Region region, SVGElement owner)
        {
            RestoreClip(owner);
            clips.Add(new ClipEntry(owner, graphics, graphics.Clip, region.Clone()));
            graphics.SetClip(region, CombineMode.Intersect);
            UpdateClipRegion();
        }

        /// <summary>
        /// Gives back the clip the Graphics had before <paramref name="owner"/> set its clip
        /// path, and drops the owner's clip from <see cref="ClipRegion"/>. Nothing happens when
        /// the owner set no clip.
        /// </summary>
        internal void RestoreClip(SVGElement owner)
        {
            for (int i = clips.Count - 1; i >= 0; i--)
            {
                ClipEntry entry = clips[i];
                if (entry.Owner != owner)
                {
                    continue;
                }
                clips.RemoveAt(i);
                try
                {
                    entry.Graphics.Clip = entry.SavedClip;
                }
                catch (ArgumentException)
                {
                    // The Graphics was disposed after it was clipped; nothing is left to restore.
                }
                entry.SavedClip.Dispose();
                entry.Region.Dispose();
                UpdateClipRegion();
                return;
            }
        }

        /// <summary>
        /// Makes <see cref="ClipRegion"/> the intersection of the clip paths in force, or empty
        /// when none is.
        /// </summary>
        private void UpdateClipRegion()
        {
            if (clips.Count == 0)
            {
                clipRegion.MakeEmpty();
                return;
            }
            clipRegion.MakeInfinite();
            foreach (ClipEntry entry in clips)
            {
                clipRegion.Intersect(entry.Region);
            }
        }
        #endregion

        #region Lists and display options
        /// <summary>
        /// Whether each drawn element is added to <see cref="RenderedElements"/>.
        /// </summary>
        internal bool CollectRenderedElements
        {
            get { return collectRenderedElements; }
            set { collectRenderedElements = value; }
        }

        /// <summary>
        /// The elements the pass went through, in drawing order, or null; a canvas hit-tests
        /// against them.
        /// </summary>
        internal SVGElementCollection RenderedElements
        {
            get { return renderedElements; }
            set { renderedElements = value; }
        }

        /// <summary>
        /// The connectable elements the pass went through, or null; connection tools look for
        /// connection points on them.
        /// </summary>
        internal SVGElementCollection ConnectableElements
        {
            get { return connectableElements; }
            set { connectableElements = value; }
        }

        /// <summary>
        /// The display options of the pass; never null.
        /// </summary>
        internal DisplayOptions DisplayOptions
        {
            get { return displayOptions; }
            set { displayOptions = value ?? new DisplayOptions(); }
        }

        /// <summary>
        /// Whether the pass draws one more element into a finished picture, after the picture
        /// itself was drawn.
        /// </summary>
        internal bool IsFinalPass
        {
            get { return isFinalPass; }
            set { isFinalPass = value; }
        }

        /// <summary>
        /// Whether connection points are collected.
        /// </summary>
        internal bool ShowConnectionPoints
        {
            get { return displayOptions.ShowConnectionPoints; }
        }

        /// <summary>
        /// Whether connection points are marked with crosses.
        /// </summary>
        internal bool DrawConnectionMarks
        {
            get { return displayOptions.DrawConnectionMarks; }
        }

        /// <summary>
        /// The pen of the connection point crosses.
        /// </summary>
        internal Pen ConnectionMarkPen
        {
            get { return displayOptions.ConnectionMarkPen; }
        }

        /// <summary>
        /// The size of a connection point cross in pixels.
        /// </summary>
        internal int ConnectionMarkSize
        {
            get { return displayOptions.ConnectionMarkSize; }
        }

        /// <summary>
        /// The pen of the outlines drawn in outline mode.
        /// </summary>
        internal Pen OutlinePen
        {
            get { return displayOptions.OutlinePen; }
        }

        /// <summary>
        /// Whether shapes are drawn as bare outlines.
        /// </summary>
        internal bool IsOutlineMode()
        {
            return displayOptions.OutlineMode;
        }

        /// <summary>
        /// Whether shadows are drawn.
        /// </summary>
        internal bool ShadowsEnabled()
        {
            return displayOptions.ShowShadows;
        }

        /// <summary>
        /// Lets the display options' painter draw one connection point in place of the cross.
        /// Returns true when it did, so the renderer draws no cross.
        /// </summary>
        internal bool DrawCustomConnectionPoint(Graphics graphics, SVGTransformableElement element, PointF point, int index)
        {
            Func<Graphics, SVGTransformableElement, PointF, int, bool> painter = displayOptions.ConnectionPointPainter;
            return painter != null && painter(graphics, element, point, index);
        }
        #endregion

        #region Styles
        /// <summary>
        /// The snapshot in force: that of the element pushed last, or the context's base style.
        /// </summary>
        private SessionState CurrentState
        {
            get { return styles.Count > 0 ? styles[styles.Count - 1].State : baseState; }
        }

        /// <summary>
        /// Works out the style snapshot of <paramref name="element"/> from its own values and
        /// its parent's snapshot, keeps it on the element and makes it the style in force.
        /// </summary>
        internal void PushStyle(SVGStyleable element)
        {
            if (element == null)
            {
                return;
            }
            styles.Add(new StyleEntry(element, element.ComputeStyleContainer()));
        }

        /// <summary>
        /// Takes the style pushed last for <paramref name="element"/> off the stack. Nothing
        /// happens when no style of the element is on the stack, so a renderer that pops a
        /// style someone else already popped leaves the stack intact.
        /// </summary>
        internal void PopStyle(SVGStyleable element)
        {
            for (int i = styles.Count - 1; i >= 0; i--)
            {
                if (styles[i].Owner == element)
                {
                    styles.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Makes <paramref name="element"/> the element being drawn: its style is pushed and it
        /// goes on the element stack.
        /// </summary>
        internal void PushElement(SVGStyleable element)
        {
            if (element == null)
            {
                return;
            }
            PushStyle(element);
            elements.Add(element);
        }

        /// <summary>
        /// Ends the drawing of <paramref name="element"/>: the clip its clip path set is given
        /// back, its style is popped and it leaves the element stack.
        /// </summary>
        internal void PopElement(SVGStyleable element)
        {
            RestoreClip(element);
            PopStyle(element);
            int index = elements.LastIndexOf(element);
            if (index >= 0)
            {
                elements.RemoveAt(index);
            }
        }

        /// <summary>
        /// Whether the style in force lets elements be drawn: a snapshot is in force and it is
        /// enabled.
        /// </summary>
        internal bool CanRender()
        {
            SessionState state = CurrentState;
            return state != null && state.IsEnabled();
        }

        /// <summary>
        /// Whether the element whose style is in force lies in the part of the device the pass
        /// draws. True when no element is pushed.
        /// </summary>
        internal bool IsVisible()
        {
            if (styles.Count == 0)
            {
                return true;
            }
            SVGTransformableElement element = styles[styles.Count - 1].Owner as SVGTransformableElement;
            return element == null || IsInRenderingArea(element);
        }

        /// <summary>
        /// The fill part of the style in force: fill, fill-opacity, fill-rule, colour and hatch.
        /// </summary>
        internal StyleModel.StyleProperties GetStyleProperties()
        {
            return CurrentState.GetStyle();
        }

        /// <summary>
        /// The stroke part of the style in force.
        /// </summary>
        internal SvgStyling.SvgStyle GetStrokeProperties()
        {
            return CurrentState.GetSvgStyle();
        }

        /// <summary>
        /// The compositing part of the style in force: the opacity of the element together with
        /// its groups, overflow and white-space.
        /// </summary>
        internal Tokens.ClipAttributes GetGroupProperties()
        {
            return CurrentState.GetClipAttributes() ?? Tokens.ClipAttributes.CreateDefault();
        }

        /// <summary>
        /// The shadow part of the style in force.
        /// </summary>
        internal Counters.CounterInfo GetShadow()
        {
            return CurrentState.GetCounterInfo() ?? Counters.CounterInfo.CreateDefault();
        }

        /// <summary>
        /// The font and visibility part of the style in force.
        /// </summary>
        internal Options.FontAttributes FontProperties()
        {
            return CurrentState.GetFontAttributes() ?? new Options.FontAttributes();
        }

        /// <summary>
        /// The text layout part of the style in force.
        /// </summary>
        internal Labels.LabelInfo TextProperties()
        {
            return CurrentState.GetLabelInfo() ?? new Labels.LabelInfo();
        }
        #endregion

        /// <summary>
        /// Gives a clipped Graphics its earlier clip back and releases the regions and matrix.
        /// </summary>
        public void Dispose()
        {
            while (clips.Count > 0)
            {
                RestoreClip(clips[clips.Count - 1].Owner);
            }
            styles.Clear();
            elements.Clear();
            clipRegion.Dispose();
            renderingArea.Dispose();
            viewTransform.Dispose();
        }
    }
}
