/*
 * Renders a path-providing SVG element onto a GDI+ Graphics, covering clip, transform, shadow,
 * fill, stroke, markers, text block children and connection-point marks. Render takes one of two
 * routes. When the owner document's ShouldApplyStyle is false, it resolves fill and stroke paints
 * into brushes and pens and caches them on Style. When it is true, RenderWithoutFill redraws from
 * those cached Style objects without resolving the paints again. ApplyStrokeStyle turns the stroke
 * properties into pen caps, joins, miter limit and dash pattern, and both the stroke and shadow
 * pens use it. Connection points are recomputed from the path bounds whenever the element flags
 * them as changed, and each render records the element in the context's lists and sets its update
 * state.
 */
using System.Drawing.Drawing2D;
using EldaLix.SVG.Interface.DataType;
using EldaLix.SVG.DataType;
using System.Drawing;
using EldaLix.SVG.GradientsAndPatterns;
using EldaLix;
using System;
using EldaLix.SVG.Text;
using System.Text.RegularExpressions;
using EldaLix.SVG.Paint;
using System.Runtime.CompilerServices;
using Abstractions;
using Diagnostics2;
using Drawing;
using Elements;
using Messages;
using Rendering;
using Resources2;
using StyleModel;

namespace SvgRendering
{
	
	/// <summary>
	/// Renders an element that implements IPathProvider; Style holds FillBrush, StrokePen,
	/// ShadowBrush and ShadowPen between renders, and outlinePoints holds the last computed
	/// connection points.
	/// </summary>
	internal class SvgPathRenderer : TextLayout, IRenderNode
	{
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SvgPathRenderer(EldaLix.SVG.SVGTransformableElement element) : base(element)
		{
			Bootstrap.EnsureLoaded();
		}

		/// <summary>
		/// Built once in the static constructor from a string-table pattern; ApplyStrokeStyle uses
		/// it to normalise the separators of a dash array before splitting on commas.
		/// </summary>
		private static Regex DashSeparatorRegex;
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		static SvgPathRenderer()
		{
			Bootstrap.EnsureLoaded();
			DashSeparatorRegex = new Regex(StringTable.GetLiteral(54));
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Render(Graphics graphics, RenderContext context)
		{
			// Elements without a path draw nothing, and neither does any element while the
			// document is muted; they are also neither tracked nor given an update state.
			bool nothingToDraw = this.OwnerDocument.IsMuted() || !(this.Element is IPathProvider);
			if (nothingToDraw)
			{
				return;
			}
			IPathProvider pathProvider = this.Element as IPathProvider;
			GraphicsPath path = pathProvider.GPath;
			// When the base preparation fails, TryRenderElement has already registered connection
			// points, tracked the element and set its update state, so only the text block
			// children are drawn here.
			bool notPrepared = !this.TryRenderElement(graphics, context);
			if (notPrepared)
			{
				this.RenderTextBlocks(graphics, context, this.Element);
			}
			else
			{
				// When true, the element is redrawn from the brushes and pens cached on Style by
				// an earlier render instead of resolving fill and stroke again.
				bool useCachedStyle = this.OwnerDocument.ShouldApplyStyle(this.Element);
				if (useCachedStyle)
				{
					this.RenderWithoutFill(graphics, context);
				}
				else
				{
					// The push is matched by PopElement in the finally block, so the context stack
					// stays balanced even when drawing throws.
					context.PushElement(this.Element);
					SmoothingMode smoothingMode = graphics.SmoothingMode;
					System.Drawing.Text.TextRenderingHint textRenderingHint = graphics.TextRenderingHint;
					InterpolationMode interpolationMode = graphics.InterpolationMode;
					// The container isolates the clip and transform changes made below; the
					// quality settings read just before are copied into it, so drawing keeps the
					// caller's smoothing, text hint and interpolation.
					GraphicsContainer container = graphics.BeginContainer();
					graphics.SmoothingMode = smoothingMode;
					graphics.TextRenderingHint = textRenderingHint;
					graphics.InterpolationMode = interpolationMode;
					try
					{
						bool canRender = context.CanRender();
						if (canRender)
						{
							// Both values are compared against string-table literals, and a match
							// on either hides the element; the finally block still tracks it and
							// sets its update state.
							bool isDisplayedAndVisible = this.StyleSheet.GetFontAttributes().Display.Value != StringTable.GetLiteral(7396) && this.StyleSheet.GetFontAttributes().Visibility.Value != StringTable.GetLiteral(2788);
							if (isDisplayedAndVisible)
							{
								// A clone is transformed and drawn so the element's own GPath
								// keeps its untransformed coordinates; the clone is disposed in
								// the finally block.
								GraphicsPath transformedPath = path.Clone() as GraphicsPath;
								try
								{
									string fillRule = context.GetStyleProperties().GetFamily().Value;
									// Only this one literal value selects the alternate (even-odd)
									// rule; any other value, including an empty one, gives
									// winding.
									bool useAlternateFill = fillRule == StringTable.GetLiteral(5542);
									if (useAlternateFill)
									{
										transformedPath.FillMode = FillMode.Alternate;
									}
									else
									{
										transformedPath.FillMode = FillMode.Winding;
									}
									// The clip is set before the path is transformed, and
									// everything drawn afterwards (shadow, fill, stroke, markers
									// and text) is limited by it.
									this.Element.ApplyClipPath(graphics, context);
									this.Element.TransformPath(graphics, transformedPath, context);
									bool notOutlineMode = !context.IsOutlineMode();
									if (notOutlineMode)
									{
										// The shadow is drawn first so fill and stroke paint over
										// it; DrawShadow also caches the shadow pen and brush that
										// later cached redraws use.
										this.DrawShadow(context, graphics, transformedPath);
										SVGPaint fill = context.GetStyleProperties().GetFill();
										// A path with two or fewer points encloses no area, so
										// such a line is only stroked.
										bool shouldFill = !fill.IsEmpty && transformedPath.PointCount > 2;
										if (shouldFill)
										{
											this.FillWithPaint(graphics, fill, transformedPath, this.Element, context);
										}
										SVGPaint stroke = context.GetStrokeProperties().Paint;
										bool hasStroke = !stroke.IsEmpty;
										if (hasStroke)
										{
											this.StrokeWithPaint(graphics, stroke, transformedPath, this.Element, context);
										}
									}
									else
									{
										// Outline mode replaces shadow, fill and stroke with a
										// single draw using the context's outline pen; markers,
										// clip image, text and connectors still follow.
										graphics.DrawPath(context.OutlinePen, transformedPath);
									}
									bool hasMarkerStart = this.Element.MarkerStart != null;
									if (hasMarkerStart)
									{
										this.Element.MarkerStart.DrawStartMarker(graphics, transformedPath, context);
									}
									bool hasMarkerEnd = this.Element.MarkerEnd != null;
									if (hasMarkerEnd)
									{
										this.Element.MarkerEnd.DrawEndMarker(graphics, transformedPath, context);
									}
									this.ApplyClipImage(transformedPath, graphics);
									this.Draw(graphics, context);
									this.RenderTextBlocks(graphics, context, this.Element);
									this.DrawConnectors(graphics, context);
								}
								finally
								{
									IDisposable disposable = transformedPath;
									if (disposable != null)
									{
										disposable.Dispose();
									}
								}
							}
						}
					}
					catch (Exception ex)
					{
						// Any failure while drawing is reported as a warning that carries only the
						// exception message, and drawing of the element stops there.
						this.OwnerDocument.OnLoadError(new ObjectsEventArgs(new object[]
						{
							ex.Message
						}, ErrorSeverity.Warning));
					}
					finally
					{
						// Runs on every outcome, including a hidden element or a failure, so the
						// element stack, the rendered list, the update state and the graphics
						// container are restored each time.
						context.PopElement(this.Element);
						this.TrackRenderedElement(context);
						this.Element.SetUpdateState(this.OwnerDocument.GetActiveIndex());
						graphics.EndContainer(container);
					}
				}
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal virtual void TrackRenderedElement(RenderContext context)
		{
			// Recording needs collection switched on and a list present; the Contains check keeps
			// each element in the list once, even when several routes in one render track it.
			bool shouldRecord = context.CollectRenderedElements && context.RenderedElements != null && !context.RenderedElements.Contains(this.Element);
			if (shouldRecord)
			{
				context.RenderedElements.Add(this.Element);
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal virtual void DrawShadow(RenderContext context, Graphics graphics, GraphicsPath path)
		{
			bool shadowEnabled = context.ShadowsEnabled() && context.GetShadow().Enabled && path != null;
			if (shadowEnabled)
			{
				// Opacity is clamped to 0..1 before scaling, so 1.5 becomes alpha 255 and 0.5
				// becomes 127, because the cast truncates 127.5.
				float opacity = (float)Math.Max(0.0, Math.Min((double)context.GetShadow().Opacity, 1.0));
				using (Brush brush = new SolidBrush(Color.FromArgb((int)(255f * opacity), context.GetShadow().Color)))
				{
					using (Pen pen = new Pen(brush))
					{
						// The shadow pen takes the stroke's caps, joins and dashes, so the shadow
						// outline follows the stroke pattern.
						this.ApplyStrokeStyle(context, pen);
						SmoothingMode smoothingMode = graphics.SmoothingMode;
						GraphicsContainer container = graphics.BeginContainer();
						graphics.SmoothingMode = smoothingMode;
						// Excluding the shape keeps the shadow out of the shape's own area, so
						// only the part offset past its edges shows; the translation then moves
						// the drawing by the shadow offset.
						graphics.SetClip(path, CombineMode.Exclude);
						graphics.TranslateTransform((float)context.GetShadow().OffsetX, (float)context.GetShadow().OffsetY);
						bool fillShadow = this.Element.FillShadow;
						if (fillShadow)
						{
							graphics.FillPath(brush, path);
						}
						graphics.DrawPath(pen, path);
						graphics.EndContainer(container);
						// Copies are stored because the originals are disposed by the using
						// blocks. DrawShadowLayer draws from these copies. The pen is made anew,
						// since a clone of it would share the brush that is disposed.
						Pen shadowPen = new Pen(brush);
						this.ApplyStrokeStyle(context, shadowPen);
						this.Style.ShadowPen = shadowPen;
						this.Style.ShadowBrush = (brush.Clone() as Brush);
					}
				}
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void FillWithPaint(Graphics graphics, ISVGColor paint, GraphicsPath path, EldaLix.SVG.SVGStyleable element, RenderContext context)
		{
			// Fill opacity starts from the style's opacity value; the group factor below scales
			// it.
			float fillOpacity = 1f;
			StyleProperties styleProperties = context.GetStyleProperties();
			fillOpacity = styleProperties.GetOpacity().Value;
			SVGNumber groupOpacity = context.GetGroupProperties().Opacity;
			float groupOpacityValue = groupOpacity.Value;
			// The group opacity multiplies the fill opacity. With fill 0.5 and group 0.8, 0.4 is
			// used.
			fillOpacity *= groupOpacityValue;
			IPathProvider pathProvider = element as IPathProvider;
			bool noPathProvider = pathProvider == null;
			if (noPathProvider)
			{
				return;
			}
			// A paint that is not an SVGPaint is treated as type 1. Type 101 clears the cached
			// fill brush and type 107 resolves a referenced paint element. Every other type except
			// 1 returns and leaves Style.FillBrush as it was.
			ulong paintType = 1uL;
			bool isSvgPaint = paint is SVGPaint;
			if (isSvgPaint)
			{
				SVGPaint svgPaint = (SVGPaint)paint;
				paintType = svgPaint.PaintType;
			}
			ulong selectedPaintType = paintType;
			if (selectedPaintType != 1UL)
			{
				if (selectedPaintType != 101UL)
				{
					if (selectedPaintType != 107UL)
					{
						return;
					}
				}
				else
				{
					this.Style.FillBrush = null;
					return;
				}
				SVGPaint uriPaint = (SVGPaint)paint;
				string uri = uriPaint.Uri;
				// The id from the paint's Uri is looked up among elements of three tag names from
				// the string table; if nothing matches, nothing is filled and the cached brush is
				// left unchanged.
				SVGPaintTransformElement svgPaintTransformElement = element.OwnerDocument.SelectElementById(uri, new string[]
				{
					StringTable.GetLiteral(7474),
					StringTable.GetLiteral(7506),
					StringTable.GetLiteral(7538)
				}) as SVGPaintTransformElement;
				bool foundPaintElement = svgPaintTransformElement != null;
				if (foundPaintElement)
				{
					RectangleF fillBounds = RectangleF.Empty;
					GraphicsPath boundsPath = path.Clone() as GraphicsPath;
					try
					{
						fillBounds = boundsPath.GetBounds();
						// The bounds grow by one unit on each side and are then truncated to
						// integers, so (10.5, 20, 100, 50) becomes (9.5, 19, 102, 52) and then (9,
						// 19, 102, 52).
						fillBounds.Inflate(1f, 1f);
						this.Style.FillBrush = svgPaintTransformElement.GetBrush(this.Element, Rectangle.Truncate(fillBounds), groupOpacityValue);
						// A path gradient brush paints only inside its own boundary path, so the
						// shape is first filled with the first interpolation color to cover any
						// part the gradient leaves unpainted.
						bool isPathGradient = this.Style.FillBrush is PathGradientBrush;
						if (isPathGradient)
						{
							ColorBlend interpolationColors = (this.Style.FillBrush as PathGradientBrush).InterpolationColors;
							bool hasColors = interpolationColors.Colors.Length > 0;
							if (hasColors)
							{
								SolidBrush solidBrush = new SolidBrush(interpolationColors.Colors[0]);
								try
								{
									graphics.FillPath(solidBrush, path);
								}
								finally
								{
									IDisposable disposable = solidBrush;
									if (disposable != null)
									{
										disposable.Dispose();
									}
								}
							}
						}
						graphics.FillPath(this.Style.FillBrush, path);
					}
					finally
					{
						IDisposable disposable2 = boundsPath;
						if (disposable2 != null)
						{
							disposable2.Dispose();
						}
					}
				}
			}
			else
			{
				// Turns the 0..1 opacity into a clamped 0..255 value, so fill 0.5 with group 0.8
				// gives 0.4 and then 102.
				fillOpacity = (float)Math.Max(0.0, Math.Min((double)(fillOpacity * 255f), 255.0));
				// The brush is built from the untransformed path bounds, so the gradient brushes
				// below are drawn on the untransformed GPath under the element's total matrix
				// rather than on the already transformed path.
				this.Style.FillBrush = this.CreateHatchBrush(context, pathProvider.GPath.GetBounds(), fillOpacity);
				bool hasFillBrush = this.Style.FillBrush != null;
				if (hasFillBrush)
				{
					Matrix matrix = (pathProvider as EldaLix.SVG.SVGTransformableElement).GetTotalMatrix().Clone();
					try
					{
						bool isLinearGradient = this.Style.FillBrush is LinearGradientBrush;
						if (isLinearGradient)
						{
							GraphicsContainer container = graphics.BeginContainer();
							// Setting Transform replaces the graphics matrix inside the container
							// with the element's total matrix; EndContainer restores the previous
							// one.
							graphics.Transform = matrix;
							graphics.FillPath(this.Style.FillBrush, pathProvider.GPath);
							graphics.EndContainer(container);
						}
						else
						{
							bool isPathGradient = this.Style.FillBrush is PathGradientBrush;
							if (isPathGradient)
							{
								GraphicsContainer container2 = graphics.BeginContainer();
								graphics.Transform = matrix;
								// As in the Uri branch, the first gradient color is laid down
								// before the path gradient, which paints only inside its own path.
								graphics.FillPath(new SolidBrush((this.Style.FillBrush as PathGradientBrush).InterpolationColors.Colors[0]), pathProvider.GPath);
								graphics.FillPath(this.Style.FillBrush, pathProvider.GPath);
								graphics.EndContainer(container2);
							}
							else
							{
								bool isHatch = this.Style.FillBrush is HatchBrush;
								if (isHatch)
								{
									// The hatch origin is aligned to the rounded top-left corner
									// of the transformed path, so the pattern starts at the shape
									// instead of the device origin.
									graphics.RenderingOrigin = Point.Round(path.GetBounds().Location);
								}
								graphics.FillPath(this.Style.FillBrush, path);
							}
						}
					}
					finally
					{
						IDisposable disposable3 = matrix;
						if (disposable3 != null)
						{
							disposable3.Dispose();
						}
					}
				}
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void StrokeWithPaint(Graphics graphics, ISVGColor paint, GraphicsPath path, EldaLix.SVG.SVGStyleable element, RenderContext context)
		{
			bool noPaint = paint == null;
			if (!noPaint)
			{
				SVGNumber groupOpacity = context.GetGroupProperties().Opacity;
				// Stroke opacity is scaled by group opacity, so stroke 0.5 in a group of 0.5 gives
				// 0.25.
				float opacity = groupOpacity.Value * context.GetStrokeProperties().Opacity.Value;
				SVGNumber strokeWidth = context.GetStrokeProperties().Width;
				float width = strokeWidth.Value;
				// The pen starts without a color; it gets a brush only when a paint brush can be
				// made.
				using (Pen pen = new Pen(Color.Empty, width))
				{
					this.ApplyStrokeStyle(context, pen);
					this.DrawStroke(graphics, path, width);
					// CreatePaintBrush returns null for unsupported paint types, unresolved
					// references or an RGB paint without a color; in those cases nothing is drawn
					// and the cached stroke pen is cleared.
					using (Brush brush = this.CreatePaintBrush(paint, path.GetBounds(), context, element, opacity))
					{
						bool hasBrush = brush != null;
						if (hasBrush)
						{
							pen.Brush = brush;
							// A pen of its own, made like this one, is cached because this pen and
							// its brush are disposed when the using blocks end; a clone of the pen
							// would share the brush.
							Pen cachedPen = new Pen(brush, width);
							this.ApplyStrokeStyle(context, cachedPen);
							this.Style.StrokePen = cachedPen;
							graphics.DrawPath(pen, path);
						}
						else
						{
							this.Style.StrokePen = null;
						}
					}
				}
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ApplyStrokeStyle(RenderContext context, Pen pen)
		{
			// Width is used only to scale dash lengths and the dash offset, which GDI+ measures in
			// multiples of the pen width.
			SVGNumber strokeWidth = context.GetStrokeProperties().Width;
			float width = strokeWidth.Value;
			SVGString lineCap = context.GetStrokeProperties().LineCap;
			string capValue = lineCap.Value;
			// Values are compared with string-table literals, and anything that matches neither
			// literal gives flat caps; joins follow the same rule with miter as the fallback.
			bool isRoundCap = capValue == StringTable.GetLiteral(7556);
			if (isRoundCap)
			{
				pen.StartCap = (pen.EndCap = LineCap.Round);
			}
			else
			{
				bool isSquareCap = capValue == StringTable.GetLiteral(7570);
				if (isSquareCap)
				{
					pen.StartCap = (pen.EndCap = LineCap.Square);
				}
				else
				{
					pen.StartCap = (pen.EndCap = LineCap.Flat);
				}
			}
			SVGString lineJoin = context.GetStrokeProperties().LineJoin;
			string joinValue = lineJoin.Value;
			bool isRoundJoin = joinValue == StringTable.GetLiteral(7556);
			if (isRoundJoin)
			{
				pen.LineJoin = LineJoin.Round;
			}
			else
			{
				bool isBevelJoin = joinValue == StringTable.GetLiteral(7586);
				if (isBevelJoin)
				{
					pen.LineJoin = LineJoin.Bevel;
				}
				else
				{
					pen.LineJoin = LineJoin.Miter;
				}
			}
			SVGNumber miterLimit = context.GetStrokeProperties().MiterLimit;
			float miterValue = miterLimit.Value;
			// A miter limit below 1 is reported as a warning and replaced with 4.
			bool miterTooSmall = miterValue < 1f;
			if (miterTooSmall)
			{
				this.OwnerDocument.OnLoadError(new ObjectsEventArgs(new string[]
				{
					StringTable.GetLiteral(7600)
				}, ErrorSeverity.Warning));
				miterValue = 4f;
			}
			pen.MiterLimit = miterValue;
			SVGString dashArray = context.GetStrokeProperties().DashArray;
			string dashValue = dashArray.Value.Trim();
			// An empty value, or the string-table literal checked here, leaves the pen solid.
			bool hasDashes = dashValue != null && dashValue.Length > 0 && dashValue != StringTable.GetLiteral(2788);
			if (hasDashes)
			{
				// The regex normalises separators before the split on commas. Each entry is then
				// parsed as a viewport length and divided by the stroke width, so "10,5" at width
				// 2 gives {5, 2.5}.
				dashValue = DashSeparatorRegex.Replace(dashValue, StringTable.GetLiteral(72));
				string[] parts = dashValue.Split(new char[]
				{
					','
				});
				float[] pattern = new float[parts.GetLength(0)];
				bool valid = true;
				int last = parts.GetLength(0) - 1;
				for (int j = 0; j <= last; j++)
				{
					pattern[j] = new SVGLength(parts[j], this.Element, EldaLix.SVG.LengthDirection.Viewport).Value / width;
					// A zero-length entry drops the whole pattern, including the entries before
					// it, and the pen stays solid.
					bool isZeroDash = pattern[j] == 0f;
					if (isZeroDash)
					{
						valid = false;
						break;
					}
				}
				if (valid)
				{
					// An odd-length list is repeated once to make it even, so {3} becomes {3, 3}
					// and {1, 2, 3} becomes {1, 2, 3, 1, 2, 3}.
					bool isOddLength = pattern.GetLength(0) % 2 == 1;
					if (isOddLength)
					{
						float[] doubled = new float[pattern.GetLength(0) * 2];
						pattern.CopyTo(doubled, 0);
						pattern.CopyTo(doubled, pattern.GetLength(0));
						pattern = doubled;
					}
					pen.DashPattern = pattern;
				}
			}
			SVGLength dashOffset = context.GetStrokeProperties().DashOffset;
			float offsetValue = dashOffset.Value;
			// Only a positive offset is applied; it is divided by the width like the dash entries,
			// so an offset of 6 at width 3 shifts the pattern by 2 pen widths.
			bool hasOffset = offsetValue > 0f;
			if (hasOffset)
			{
				pen.DashOffset = offsetValue / width;
			}
			// Outset alignment is set on every pen passed in, for stroke and shadow alike.
			pen.Alignment = PenAlignment.Outset;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal Brush CreatePaintBrush(ISVGColor paint, RectangleF bounds, RenderContext context, EldaLix.SVG.SVGStyleable element, float opacity)
		{
			// As in FillWithPaint, a paint that is not an SVGPaint counts as type 1. Only types 1
			// and 107 can yield a brush, and StrokeWithPaint disposes the brush it receives.
			ulong paintType = 1uL;
			bool isSvgPaint = paint is SVGPaint;
			if (isSvgPaint)
			{
				SVGPaint svgPaint = (SVGPaint)paint;
				paintType = svgPaint.PaintType;
			}
			ulong selectedPaintType = paintType;
			if (selectedPaintType != 1UL)
			{
				if (selectedPaintType != 107UL)
				{
					return null;
				}
				SVGPaint uriPaint = (SVGPaint)paint;
				string uri = uriPaint.Uri;
				// Looks up the Uri among three string-table tag names; the referenced element
				// builds its brush from the truncated bounds and the given opacity, and a failed
				// lookup returns null.
				SVGPaintTransformElement svgPaintTransformElement = element.OwnerDocument.SelectElementById(uri, new string[]
				{
					StringTable.GetLiteral(7474),
					StringTable.GetLiteral(7506),
					StringTable.GetLiteral(7538)
				}) as SVGPaintTransformElement;
				bool foundPaintElement = svgPaintTransformElement != null;
				if (foundPaintElement)
				{
					return svgPaintTransformElement.GetBrush(this.Element, Rectangle.Truncate(bounds), opacity);
				}
			}
			else
			{
				// Convert.ToInt32 rounds half to even, so opacity 0.5 gives alpha 128 here,
				// whereas the casts elsewhere in this class truncate 127.5 to 127.
				float alpha = (float)Math.Max(0.0, Math.Min((double)(opacity * 255f), 255.0));
				bool hasRgbColor = paint.RgbColor != null;
				if (hasRgbColor)
				{
					Color gdiColor = paint.RgbColor.GDIColor;
					return new SolidBrush(Color.FromArgb(Convert.ToInt32(alpha), gdiColor));
				}
			}
			return null;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Brush CreateHatchBrush(RenderContext context, RectangleF bounds, float alpha)
		{
			StyleProperties filterProperties = context.GetStyleProperties();
			// The hatch or gradient style comes from the filter property's value, which must be
			// the exact, case-sensitive name of an EldaLix.SVG.HatchStyle member; any other value
			// gives a solid brush.
			string filterValue = filterProperties.GetFilter().Value;
			EldaLix.SVG.HatchStyle hatchStyle = EldaLix.SVG.HatchStyle.None;
			bool isHatchName = filterValue != null && Enum.IsDefined(typeof(EldaLix.SVG.HatchStyle), filterValue);
			if (isHatchName)
			{
				hatchStyle = (EldaLix.SVG.HatchStyle)Enum.Parse(typeof(EldaLix.SVG.HatchStyle), filterValue, true);
			}
			// White is the base color unless the fill is a plain RGB color; the alpha, which the
			// caller has already scaled to 0..255, is truncated and applied to it.
			Color fillColor = Color.White;
			StyleProperties fillProperties = context.GetStyleProperties();
			SVGPaint svgPaint = fillProperties.GetFill();
			bool isPlainColorFill = svgPaint.PaintType == SVGPaint.PaintTypeRgbColor;
			if (isPlainColorFill)
			{
				StyleProperties colorProperties = context.GetStyleProperties();
				fillColor = colorProperties.GetFill().RgbColor.GDIColor;
			}
			fillColor = Color.FromArgb((int)alpha, fillColor);
			bool isSolid = hatchStyle == EldaLix.SVG.HatchStyle.None;
			Brush result;
			if (isSolid)
			{
				result = new SolidBrush(fillColor);
			}
			else
			{
				// Members ordered before Center are mapped by name onto System.Drawing hatch
				// styles, so each name must match a GDI+ member or Enum.Parse throws; the style's
				// color is the foreground and the fill color the background.
				bool isGdiHatch = hatchStyle < EldaLix.SVG.HatchStyle.Center;
				if (isGdiHatch)
				{
					StyleProperties foreProperties = context.GetStyleProperties();
					Color foreColor = foreProperties.GetColor().GDIColor;
					foreColor = Color.FromArgb((int)alpha, foreColor);
					HatchStyle gdiHatchStyle = HatchStyle.Cross;
					gdiHatchStyle = (HatchStyle)Enum.Parse(typeof(HatchStyle), hatchStyle.ToString(), false);
					result = new HatchBrush(gdiHatchStyle, foreColor, fillColor);
				}
				else
				{
					Brush brush = null;
					// The remaining members build gradients between the fill color and the style's
					// color; a member with no case below leaves brush null, and the method returns
					// null.
					ColorBlend colorBlend = new ColorBlend();
					Color color = context.GetStyleProperties().GetColor().GDIColor;
					color = Color.FromArgb((int)alpha, color);
					GraphicsPath ellipsePath = new GraphicsPath();
					try
					{
						Matrix matrix = new Matrix();
						EldaLix.SVG.HatchStyle gradientStyle = hatchStyle;
						switch (gradientStyle)
						{
						case EldaLix.SVG.HatchStyle.Center:
						{
							// For a path gradient, position 0 is the boundary and 1 the center, so
							// the fill color sits at the ellipse edge and the style's color at the
							// center of the bounds.
							ellipsePath.AddEllipse(bounds);
							brush = new PathGradientBrush(ellipsePath);
							colorBlend.Positions = new float[] { 0f, 1f };
							colorBlend.Colors = new Color[]
							{
								fillColor,
								color
							};
							(brush as PathGradientBrush).InterpolationColors = colorBlend;
							(brush as PathGradientBrush).CenterPoint = new PointF(bounds.X + bounds.Width / 2f, bounds.Y + bounds.Height / 2f);
							(brush as PathGradientBrush).WrapMode = WrapMode.Clamp;
							break;
						}
						case EldaLix.SVG.HatchStyle.VerticalCenter:
						{
							brush = new LinearGradientBrush(bounds, fillColor, color, LinearGradientMode.Vertical);
							// Multiplying the identity matrix by the brush's transform copies it,
							// so assigning it back leaves the gradient geometry as the constructor
							// made it.
							matrix.Multiply((brush as LinearGradientBrush).Transform);
							// Three stops put the style's color in the middle and the fill color
							// at both ends, so a vertical gradient over a height of 100 peaks 50
							// units down.
							colorBlend.Positions = new float[] { 0f, 0.5f, 1f };
							colorBlend.Colors = new Color[]
							{
								fillColor,
								color,
								fillColor
							};
							(brush as LinearGradientBrush).InterpolationColors = colorBlend;
							(brush as LinearGradientBrush).Transform = matrix;
							break;
						}
						case EldaLix.SVG.HatchStyle.HorizontalCenter:
						{
							brush = new LinearGradientBrush(bounds, fillColor, color, LinearGradientMode.Horizontal);
							matrix.Multiply((brush as LinearGradientBrush).Transform);
							colorBlend.Positions = new float[] { 0f, 0.5f, 1f };
							colorBlend.Colors = new Color[]
							{
								fillColor,
								color,
								fillColor
							};
							(brush as LinearGradientBrush).InterpolationColors = colorBlend;
							(brush as LinearGradientBrush).Transform = matrix;
							break;
						}
						case EldaLix.SVG.HatchStyle.DiagonalLeft:
						{
							brush = new LinearGradientBrush(bounds, fillColor, color, LinearGradientMode.ForwardDiagonal);
							// The matrix rotates 45 degrees about the center of the bounds and
							// replaces the brush's own transform.
							matrix.RotateAt(45f, new PointF(bounds.X + bounds.Width / 2f, bounds.Y + bounds.Height / 2f));
							colorBlend.Positions = new float[] { 0f, 0.5f, 1f };
							colorBlend.Colors = new Color[]
							{
								fillColor,
								color,
								fillColor
							};
							(brush as LinearGradientBrush).InterpolationColors = colorBlend;
							(brush as LinearGradientBrush).Transform = matrix;
							break;
						}
						case EldaLix.SVG.HatchStyle.DiagonalRight:
						{
							brush = new LinearGradientBrush(bounds, fillColor, color, LinearGradientMode.BackwardDiagonal);
							matrix.RotateAt(-45f, new PointF(bounds.X + bounds.Width / 2f, bounds.Y + bounds.Height / 2f));
							colorBlend.Positions = new float[] { 0f, 0.5f, 1f };
							colorBlend.Colors = new Color[]
							{
								fillColor,
								color,
								fillColor
							};
							(brush as LinearGradientBrush).InterpolationColors = colorBlend;
							(brush as LinearGradientBrush).Transform = matrix;
							break;
						}
						case EldaLix.SVG.HatchStyle.LeftRight:
						{
							brush = new LinearGradientBrush(bounds, fillColor, color, LinearGradientMode.Horizontal);
							matrix.Multiply((brush as LinearGradientBrush).Transform);
							// Two stops give a plain ramp from the fill color at the left edge to
							// the style's color at the right edge.
							colorBlend.Positions = new float[] { 0f, 1f };
							colorBlend.Colors = new Color[]
							{
								fillColor,
								color
							};
							(brush as LinearGradientBrush).InterpolationColors = colorBlend;
							(brush as LinearGradientBrush).Transform = matrix;
							break;
						}
						case EldaLix.SVG.HatchStyle.TopBottom:
						{
							brush = new LinearGradientBrush(bounds, fillColor, color, LinearGradientMode.Vertical);
							matrix.Multiply((brush as LinearGradientBrush).Transform);
							colorBlend.Positions = new float[] { 0f, 1f };
							colorBlend.Colors = new Color[]
							{
								fillColor,
								color
							};
							(brush as LinearGradientBrush).InterpolationColors = colorBlend;
							(brush as LinearGradientBrush).Transform = matrix;
							break;
						}
						}
						Brush finishedBrush = brush;
						result = finishedBrush;
					}
					finally
					{
						// Only the temporary ellipse path is disposed here; the brush is returned
						// to the caller.
						IDisposable disposable = ellipsePath;
						if (disposable != null)
						{
							disposable.Dispose();
						}
					}
				}
			}
			return result;
		}
		
		public override PointF[] Outline
		{
			get
			{
				// The getter refreshes outlinePoints lazily, recomputing them only when the
				// element reports its connection points as changed.
				bool pointsChanged = this.Element.ConnectionPointsChanged();
				if (pointsChanged)
				{
					this.UpdateConnectionPoints();
					this.Element.SetConnectionPointsChanged(false);
				}
				return this.outlinePoints;
			}
		}
		
		/// <summary>
		/// Pops the style of the parent element that was pushed for this element's render.
		/// </summary>
		internal virtual void PopParentStyle(RenderContext context)
		{
			// If there is no parent, or the parent is not SVGStyleable, nothing is popped.
			EldaLix.SVG.SVGStyleable parent = this.Element.ParentElement as EldaLix.SVG.SVGStyleable;
			if (parent != null)
			{
				context.PopStyle(parent);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal virtual void DrawConnectors(Graphics graphics, RenderContext context)
		{
			// Connectors are drawn with marks enabled; TryRenderElement calls the same method with
			// marks disabled, so the element is still registered as connectable.
			this.DrawConnectionPoints(graphics, context, true);
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal virtual void DrawConnectionPoints(Graphics graphics, RenderContext context, bool drawMarks)
		{
			bool connectable = this.Element.Connectable;
			if (connectable)
			{
				bool pointsChanged = this.Element.ConnectionPointsChanged();
				if (pointsChanged)
				{
					this.UpdateConnectionPoints();
					this.Element.SetConnectionPointsChanged(false);
				}
				// Points are shown and the element is registered only when the context carries a
				// connectable list and has ShowConnectionPoints on.
				bool hasConnectableList = context.ConnectableElements != null;
				if (hasConnectableList)
				{
					PointF[] connectionPoints = this.Element.ConnectionPoints;
					bool showPoints = connectionPoints != null && context.ShowConnectionPoints;
					if (showPoints)
					{
						bool drawConnectionMarks = context.DrawConnectionMarks;
						if (drawConnectionMarks)
						{
							bool marksWanted = drawMarks && connectionPoints.Length > 0;
							if (marksWanted)
							{
								// Half the mark size uses integer division, so a size of 7 draws
								// an X whose arms reach 3 units from the point along each
								// diagonal.
								int halfSize = context.ConnectionMarkSize / 2;
								// The stored points are cloned before transforming, so the
								// element's own array stays in local coordinates; the copies then
								// pass through the element's total matrix and the view transform.
								connectionPoints = (connectionPoints.Clone() as PointF[]);
								this.Element.GetTotalMatrix().TransformPoints(connectionPoints);
								context.ViewTransform.TransformPoints(connectionPoints);
								for (int i = 0; i < connectionPoints.Length; i++)
								{
									PointF point = connectionPoints[i];
									// The context hook returns true when it drew a custom mark;
									// otherwise two crossing lines form the default X.
									bool drawDefaultMark = !context.DrawCustomConnectionPoint(graphics, this.Element, point, i);
									if (drawDefaultMark)
									{
										graphics.DrawLine(context.ConnectionMarkPen, point.X - (float)halfSize, point.Y - (float)halfSize, point.X + (float)halfSize, point.Y + (float)halfSize);
										graphics.DrawLine(context.ConnectionMarkPen, point.X + (float)halfSize, point.Y - (float)halfSize, point.X - (float)halfSize, point.Y + (float)halfSize);
									}
								}
							}
						}
						// Registration happens whether or not marks were drawn, and each element
						// is added once.
						bool notListed = !context.ConnectableElements.Contains(this.Element);
						if (notListed)
						{
							context.ConnectableElements.Add(this.Element);
						}
					}
				}
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal virtual void UpdateConnectionPoints()
		{
			bool notConnectable = !this.Element.Connectable;
			if (notConnectable)
			{
				return;
			}
			IPathProvider pathProvider = this.Element as IPathProvider;
			bool noPathProvider = pathProvider == null;
			if (noPathProvider)
			{
				return;
			}
			bool hasEnoughPoints = pathProvider.GPath != null && pathProvider.GPath.PointCount > 1;
			if (hasEnoughPoints)
			{
				// Bounds come from a flattened copy, so curves are measured as line segments and
				// the element's shared path is left untouched.
				using (GraphicsPath flatPath = pathProvider.GPath.Clone() as GraphicsPath)
				{
					flatPath.Flatten();
					RectangleF bounds = flatPath.GetBounds();
					PointF[] points = null;
					bool useDefaultConnectedPoint = this.Element.UseDefaultConnectedPoint;
					// The default points are the midpoints of the four edges of the bounds: for
					// bounds (0, 0, 100, 40) they are (50, 0), (100, 20), (50, 40) and (0, 20).
					if (useDefaultConnectedPoint)
					{
						points = new PointF[]
						{
							new PointF(bounds.X + bounds.Width / 2f, bounds.Y),
							new PointF(bounds.Right, bounds.Height / 2f + bounds.Y),
							new PointF(bounds.X + bounds.Width / 2f, bounds.Bottom),
							new PointF(bounds.X, bounds.Y + bounds.Height / 2f)
						};
					}
					else
					{
						SVGPointList baseConnectionPoints = this.Element.BaseConnectionPoints;
						points = new PointF[baseConnectionPoints.NumberOfItems];
						for (int i = 0; i < baseConnectionPoints.NumberOfItems; i++)
						{
							SVGPoint svgPoint = baseConnectionPoints.GetItem(i);
							// Base points are percentages of the bounds clamped to 0..100, so (50,
							// 150) in bounds (0, 0, 100, 40) becomes relative (0.5, 1) and lands
							// at (50, 40).
							float relativeX = (float)Math.Max(0.0, Math.Min((double)(svgPoint.X / 100f), 1.0));
							float relativeY = (float)Math.Max(0.0, Math.Min((double)(svgPoint.Y / 100f), 1.0));
							points[i] = new PointF(bounds.X + bounds.Width * relativeX, bounds.Y + bounds.Height * relativeY);
						}
					}
					this.outlinePoints = points;
				}
			}
			// The changed flag is cleared even when the path has fewer than two points; in that
			// case outlinePoints keeps its earlier value.
			this.Element.SetConnectionPointsChanged(false);
		}
		
		/// <summary>
		/// Follows the same steps as Render but takes brushes and pens from Style instead of
		/// resolving paints, and draws lines with Style.Font in place of Draw; it does not push the
		/// element onto the context.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal virtual void RenderWithoutFill(Graphics graphics, RenderContext context)
		{
			SmoothingMode smoothingMode = graphics.SmoothingMode;
			System.Drawing.Text.TextRenderingHint textRenderingHint = graphics.TextRenderingHint;
			InterpolationMode interpolationMode = graphics.InterpolationMode;
			GraphicsContainer container = graphics.BeginContainer();
			graphics.SmoothingMode = smoothingMode;
			graphics.InterpolationMode = interpolationMode;
			graphics.TextRenderingHint = textRenderingHint;
			try
			{
				IPathProvider pathProvider = this.Element as IPathProvider;
				GraphicsPath path = pathProvider.GPath;
				// Besides the same display and visibility checks, this route also requires the
				// style sheet to report itself as specified.
				bool styleSpecified = this.StyleSheet.IsSpecified();
				if (styleSpecified)
				{
					SVGString display = this.StyleSheet.GetFontAttributes().Display;
					bool isDisplayed = display.Value != StringTable.GetLiteral(7396);
					if (isDisplayed)
					{
						SVGString visibility = this.StyleSheet.GetFontAttributes().Visibility;
						bool isVisible = visibility.Value != StringTable.GetLiteral(2788);
						if (isVisible)
						{
							// Here the clip is applied before the path is cloned; both routes
							// apply it before the transform.
							this.Element.ApplyClipPath(graphics, context);
							GraphicsPath transformedPath = path.Clone() as GraphicsPath;
							try
							{
								this.Element.TransformPath(graphics, transformedPath, context);
								bool notOutlineMode = !context.IsOutlineMode();
								if (notOutlineMode)
								{
									// Uses the shadow pen and brush that DrawShadow cached; if
									// DrawShadow never ran, either may be null, and that part is
									// skipped.
									this.DrawShadowLayer(context, graphics, transformedPath);
									bool hasStrokePen = this.Style.StrokePen != null;
									if (hasStrokePen)
									{
										// DrawStroke receives the cached pen's width, matching the
										// width StrokeWithPaint passed when it created that pen.
										this.DrawStroke(graphics, transformedPath, this.Style.StrokePen.Width);
									}
									bool hasFillBrush = this.Style.FillBrush != null;
									if (hasFillBrush)
									{
										bool isPathGradient = this.Style.FillBrush is PathGradientBrush;
										if (isPathGradient)
										{
											ColorBlend interpolationColors = (this.Style.FillBrush as PathGradientBrush).InterpolationColors;
											bool hasColors = interpolationColors.Colors.Length > 0;
											if (hasColors)
											{
												SolidBrush solidBrush = new SolidBrush(interpolationColors.Colors[0]);
												try
												{
													graphics.FillPath(solidBrush, transformedPath);
												}
												finally
												{
													IDisposable disposable = solidBrush;
													if (disposable != null)
													{
														disposable.Dispose();
													}
												}
											}
										}
										// The path-gradient underfill repeats the one in
										// FillWithPaint, so cached redraws look the same as the
										// first render.
										graphics.FillPath(this.Style.FillBrush, transformedPath);
									}
									bool drawStrokePen = this.Style.StrokePen != null;
									if (drawStrokePen)
									{
										graphics.DrawPath(this.Style.StrokePen, transformedPath);
									}
								}
								else
								{
									graphics.DrawPath(context.OutlinePen, transformedPath);
								}
								bool hasMarkerStart = this.Element.MarkerStart != null;
								if (hasMarkerStart)
								{
									this.Element.MarkerStart.DrawStartMarker(graphics, transformedPath, context);
								}
								bool hasMarkerEnd = this.Element.MarkerEnd != null;
								if (hasMarkerEnd)
								{
									this.Element.MarkerEnd.DrawEndMarker(graphics, transformedPath, context);
								}
								this.ApplyClipImage(transformedPath, graphics);
								this.DrawLines(graphics, context, this.Style.Font);
								this.RenderTextBlocks(graphics, context, this.Element);
								this.DrawConnectors(graphics, context);
							}
							finally
							{
								IDisposable disposable2 = transformedPath;
								if (disposable2 != null)
								{
									disposable2.Dispose();
								}
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				// Any exception in the drawing above is dropped without a report; this block still
				// tracks the element, sets its update state and closes the container.
				this.TrackRenderedElement(context);
				this.Element.SetUpdateState(this.OwnerDocument.GetActiveIndex());
				graphics.EndContainer(container);
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal virtual void DrawShadowLayer(RenderContext context, Graphics graphics, GraphicsPath path)
		{
			// Shadow settings come from the style sheet's counter info here, not from the
			// context's shadow used by DrawShadow; the clip and offset steps are the same.
			bool shadowEnabled = context.ShadowsEnabled() && this.StyleSheet.GetCounterInfo().Enabled && path != null;
			if (shadowEnabled)
			{
				SmoothingMode smoothingMode = graphics.SmoothingMode;
				GraphicsContainer container = graphics.BeginContainer();
				graphics.SmoothingMode = smoothingMode;
				graphics.SetClip(path, CombineMode.Exclude);
				graphics.TranslateTransform((float)this.StyleSheet.GetCounterInfo().OffsetX, (float)this.StyleSheet.GetCounterInfo().OffsetY);
				bool canFillShadow = this.Element.FillShadow && this.Style.ShadowBrush != null;
				if (canFillShadow)
				{
					graphics.FillPath(this.Style.ShadowBrush, path);
				}
				bool hasShadowPen = this.Style.ShadowPen != null;
				if (hasShadowPen)
				{
					graphics.DrawPath(this.Style.ShadowPen, path);
				}
				graphics.EndContainer(container);
			}
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override bool TryRenderElement(Graphics graphics, RenderContext context)
		{
			// When base preparation fails, Render draws only text blocks, so the connection points
			// are registered without marks and the element is tracked and stamped here instead.
			bool prepared = base.TryRenderElement(graphics, context);
			bool notPrepared = !prepared;
			if (notPrepared)
			{
				this.DrawConnectionPoints(graphics, context, false);
				this.TrackRenderedElement(context);
				this.Element.SetUpdateState(this.OwnerDocument.GetActiveIndex());
			}
			return prepared;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void RenderTextBlocks(Graphics graphics, RenderContext context, EldaLix.SVG.SVGTransformableElement element)
		{
			// The element's combined path is reset first, so text block paths from earlier renders
			// do not pile up.
			element.ResetTextBlockPath();
			foreach (EldaLix.SVG.SVGElement childElement in element.ChildElements)
			{
				// Only text block children that have a renderer are drawn; other children are
				// skipped.
				bool isRenderableTextBlock = childElement is SVGTextBlockElement && (childElement as EldaLix.SVG.SVGTransformableElement).SVGRenderer != null;
				if (isRenderableTextBlock)
				{
					SVGTextBlockElement textBlockElement = childElement as SVGTextBlockElement;
					textBlockElement.SVGRenderer.Render(graphics, context);
					bool hasTextPath = textBlockElement.GPath != null && textBlockElement.GPath.PointCount > 1;
					if (hasTextPath)
					{
						// Each text path starts a new figure and is added unconnected, so it stays
						// separate from the figures before it.
						element.GraphicsPathIncludingTextBlock.StartFigure();
						// The clone is transformed by the child's total matrix, so the combined
						// path holds transformed geometry while the child's own path stays
						// untransformed.
						GraphicsPath textPath = textBlockElement.GPath.Clone() as GraphicsPath;
						try
						{
							textPath.Transform(textBlockElement.GetTotalMatrix());
							element.GraphicsPathIncludingTextBlock.AddPath(textPath, false);
						}
						finally
						{
							IDisposable disposable = textPath;
							if (disposable != null)
							{
								disposable.Dispose();
							}
						}
					}
				}
			}
		}
	}
}
