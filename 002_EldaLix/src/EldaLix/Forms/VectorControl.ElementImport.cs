/*
 * Handles how elements are brought into the SVG document and how the canvas, its rulers, corner
 * and guides are painted. Importing copies a node into the document with undo recording paused and
 * fills in any missing style attributes from the current stroke, fill, font and text styles. It
 * then counters the root element's transform so the node keeps its place, appends it to the root
 * and may select it. Invalidation unions the elements' paths into one region, maps it through the
 * view transform and repaints it, then refreshes transforms and markers. The rulers and guides
 * share CreateViewMatrix, so their labels follow the scrolled and zoomed document origin.
 */
using System;
using System.Text;
using System.Globalization;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using EldaLix.Units;
using EldaLix.SVG;
using EldaLix.SVG.Document;
using EldaLix.SVG.Paths;
using EldaLix.SVG.BasicShapes;
using EldaLix.SVG.Text;
using EldaLix.SVG.Interface;
using Drawing;
using EldaLix.SVG.ClipAndMask;
using ColorFormatting;
using EnumNames;
using Resources2;

namespace EldaLix.Forms
{
	public partial class VectorControl : ScrollableControl
	{
		/// <summary>
		/// Does nothing while the document is busy or when the provider is null; otherwise the
		/// provider becomes the only element handed to SetElements.
		/// </summary>
		internal void SelectElement(IPathProvider provider)
		{
			if (!svgDocument.IsIdle() || provider == null) 
			{
				return;
			}
			SetElements(new SVGElement[]{provider as SVGElement});
		}

		internal void InvalidateElements(SVGElementCollection elements)
		{
			// The view matrix is disposed as soon as RefreshElements returns, so nothing called
			// from here may keep a reference to it.
			using (Matrix matrix = GetViewTransform())
			{
				RefreshElements(elements, matrix);
			}
		}

		internal void RefreshElements(SVGElementCollection elements, Matrix transform)
		{
			InvalidateElementRegion(this, elements, transform);
		}

		/// <summary>
		/// Repaints only the area covered by the given elements rather than the whole control.
		/// Paths are gathered in document coordinates and the combined region is mapped once
		/// through transform, so the caller's matrix must take document space to control pixels.
		/// </summary>
		internal void InvalidateElementRegion(Control control, SVGElementCollection elements, Matrix transform)
		{	
			// While the document is not idle the whole pass is skipped, including the element
			// refresh below and setting hasLoadedFile.
			if (!svgDocument.IsIdle())
			{
				return;
			}

			using (Region region = new Region())
			{
				foreach (SVGElement element in elements)
				{
					if (element is IPathProvider)
					{
						GraphicsPath gp = ((IPathProvider)element).GPath;

						if (gp == null)
						{
							continue;
						}

						// The clone is the one transformed and disposed, so the element's cached
						// GPath stays in its own coordinates.
						using (GraphicsPath path = (GraphicsPath)gp.Clone())
						{
							// Paths with zero or one point enclose no area and are left out of the
							// region.
							if (path.PointCount > 1)
							{
								// Maps the path through the element's transform chain to user
								// space so it lines up with the other elements before the union.
								path.Transform(((SVGTransformableElement)element).GetMatrixToUserSpace());
								region.Union(path);
							}
						}
					}

					// Elements with a text block add that path as well; it is unioned as stored,
					// without a user-space mapping.
					if (element is SVGTransformableElement && (element as SVGTransformableElement).GraphicsPathIncludingTextBlock != null && (element as SVGTransformableElement).GraphicsPathIncludingTextBlock.PointCount > 1)
					{
						using (GraphicsPath path = (GraphicsPath)(element as SVGTransformableElement).GraphicsPathIncludingTextBlock.Clone())
						{
							if (path.PointCount > 1)
							{
								region.Union(path);
							}
						}
					}
				}

				region.Transform(transform);
				control.Invalidate(region);
			}

			// After the repaint request, each transformable element has its transform reapplied
			// and its markers invalidated, with a null matrix and Append order passed to
			// InvalidateMarkers.
			foreach (SVGElement element in elements)
			{
				if (element is SVGTransformableElement)
				{
					ApplyElementTransform(control, element as SVGTransformableElement);
					InvalidateMarkers(control, element as SVGTransformableElement, null, MatrixOrder.Append);
				}
			}

			// Set after every pass that gets past the idle check, even one with an empty
			// collection, where the region is empty and nothing is invalidated.
			hasLoadedFile = true;
		}

		/// <summary>
		/// Imports with the current styles applied and the result selected; returns null when
		/// element is null or the root does not accept the copy.
		/// </summary>
		internal SVGElement ImportElement(SVGElement element)
		{
			return ImportAndAppendElement(element, true, true);
		}

		/// <summary>
		/// Deep-copies element into svgDocument, optionally applies default styles and selects it,
		/// and returns the appended copy. Returns null without appending when element is null, the
		/// root is not a ContainerElement, or the root's ValidChild refuses the copy.
		/// </summary>
		internal SVGElement ImportAndAppendElement(SVGElement element, bool applyStyle, bool select)
		{
			if (element != null)
			{
				// Recording is paused while the copy is made and styled so those edits are not
				// recorded for undo; the earlier state is put back afterwards.
				bool wasRecording = svgDocument.IsRecording();
				svgDocument.SetRecording(false);
				SVGElement imported = (SVGElement)svgDocument.ImportNode(element, true);

				// The selection display flag of a text element is copied onto the imported text
				// element here.
				if (element is SVGTextElement)
				{
					(imported as SVGTextElement).SelectionShown = (element as SVGTextElement).SelectionShown;
				}

				if (applyStyle)
				{
					ApplyStyleAttributes(imported);
				}

				SVGElement root = svgDocument.GetRootElement();
				svgDocument.SetRecording(wasRecording);
				if (imported is SVGTransformableElement)
				{
					// Builds the inverse of the root's user-space matrix so the element, once
					// placed under the root, keeps the coordinates it had before. For example, a
					// root scaled by 2 gives an inverse scale of 0.5, which is written onto the
					// imported element.
					using (Matrix matrix = new Matrix())
					{
						if (root is ISVGTransformable)
						{
							matrix.Multiply(((SVGTransformableElement)root).GetMatrixToUserSpace());
						}

						matrix.Invert();
						// A root that adds no transform leaves the identity, which stays the
						// identity after inversion, so no attribute is written.
						if (!matrix.IsIdentity)
						{
							// Each of the six matrix elements is rounded to two decimals and
							// formatted with the invariant culture so the attribute text does not
							// depend on the user's locale; 0.333333 becomes 0.33.
							string text = StringTable.GetLiteral(834) + Math.Round(matrix.Elements[0], 2).ToString(CultureInfo.InvariantCulture) + StringTable.GetLiteral(24) + Math.Round(matrix.Elements[1], 2).ToString(CultureInfo.InvariantCulture) + StringTable.GetLiteral(24) + Math.Round(matrix.Elements[2], 2).ToString(CultureInfo.InvariantCulture) + StringTable.GetLiteral(24) + Math.Round(matrix.Elements[3], 2).ToString(CultureInfo.InvariantCulture) + StringTable.GetLiteral(24) + Math.Round(matrix.Elements[4], 2).ToString(CultureInfo.InvariantCulture) + StringTable.GetLiteral(24) + Math.Round(matrix.Elements[5], 2).ToString(CultureInfo.InvariantCulture) + StringTable.GetLiteral(762);
							imported.WriteAttribute(StringTable.GetLiteral(1522), text);
						}
					}
				}
				if (root is ContainerElement)
				{
					if (((ContainerElement)root).ValidChild(imported))
					{
						// AppendNode's return value replaces imported, and it is that node which
						// is selected and returned.
						imported = root.AppendNode(imported);
					}
					else
					{
						return null;
					}
				}
				else
				{
					return null;
				}
				svgDocument.SetRecording(wasRecording);
				if (select)
				{
					// Pending undo records are committed before the selection moves to the new
					// element.
					svgDocument.CommitUndoRecords();
					svgDocument.SetSelection(imported);
				}
				// These flags are set on every successful import, whether or not the element was
				// selected.
				HasHitElement = true;
				IsDetached = false;

				return imported;
			}
			return null;
		}

		/// <summary>
		/// Fills in style attributes from the control's current stroke, fill, arrow, font and text
		/// settings. Attributes already on the element are left as they are, except the marker
		/// references, which are written whenever an arrow is set.
		/// </summary>
		private void ApplyStyleAttributes(SVGElement element)
		{
			string color = ColorFormatter.ToPaintString(strokeStyle.Color);
			if (!element.HasAttribute(StringTable.GetLiteral(1544)))
			{
				element.WriteAttribute(StringTable.GetLiteral(1544), color);
			}
			if (strokeStyle.DashPattern != null)
			{
				// Each dash value is followed by a space, in the invariant culture, so a pattern
				// {3, 1.5} gives "3 1.5 ". The text is built even when the element already has the
				// attribute.
				StringBuilder stringBuilder = new StringBuilder(100);
				for (int i = 0; i < strokeStyle.DashPattern.Length; i++)
				{
					stringBuilder.Append(strokeStyle.DashPattern[i].ToString(CultureInfo.InvariantCulture));
					stringBuilder.Append(' ');
				}

				if (!element.HasAttribute(StringTable.GetLiteral(1560)))
				{
					element.WriteAttribute(StringTable.GetLiteral(1560), stringBuilder.ToString());
				}

			}

			// A width attribute is written only when the width differs from 1.
			if (!element.HasAttribute(StringTable.GetLiteral(1596)) && strokeStyle.Width != 1f)
			{
				element.WriteAttribute(StringTable.GetLiteral(1596), strokeStyle.Width.ToString(CultureInfo.InvariantCulture));
			}

			float opacity = 1f;
			if (!element.HasAttribute(StringTable.GetLiteral(1624)))
			{
				// Opacity is clamped to 0..1 and rounded to two decimals before the comparison, so
				// 1.2 becomes 1 and is not written, while 0.456 is written as 0.46.
				opacity = (float)Math.Round((double)Math.Max(0f, Math.Min(1f, strokeStyle.Opacity)), 2);
				if (opacity != 1f)
				{
					element.WriteAttribute(StringTable.GetLiteral(1624), opacity.ToString(CultureInfo.InvariantCulture));
				}
			}

			color = ColorFormatter.ToPaintString(fillStyle.Color);

			// Two element kinds, chosen by local name, never receive the fill color or fill
			// opacity.
			if (element.LocalName != StringTable.GetLiteral(1656) && element.LocalName != StringTable.GetLiteral(1670))
			{
				if (!element.HasAttribute(StringTable.GetLiteral(1682)))
				{
					element.WriteAttribute(StringTable.GetLiteral(1682), color);
				}


				if (!element.HasAttribute(StringTable.GetLiteral(1694)))
				{
					opacity = (float)Math.Round((double)Math.Max(0f, Math.Min(1f, fillStyle.Opacity)), 2);
					if (opacity != 1f)
					{
						element.WriteAttribute(StringTable.GetLiteral(1694), opacity.ToString(CultureInfo.InvariantCulture));
					}
				}
			}
			
			// Arrow markers are applied only to lines, polylines, paths and connections.
			if (element is SVGLineElement || element is SVGPolylineElement || element is EldaLix.SVG.Paths.SVGPathElement || element is SVGConnectionElement)
			{
				if (startArrow != null)
				{
					// The marker id is the arrow's own id with a prefix, and the document is
					// searched for that id before a marker is added, so repeated imports reuse one
					// marker definition.
					string startMarkerId = StringTable.GetLiteral(1722) + startArrow.Element().GetAttribute(StringTable.GetLiteral(898));
					SVGMarkerElement startMarker = svgDocument.SelectElementById(startMarkerId, new string[]
					{
						StringTable.GetLiteral(1736)
					}) as SVGMarkerElement;
					if (startMarker == null && startArrow.Element() is SVGElement)
					{
						// On first use the arrow element is appended to defs and given the
						// prefixed id, so the next lookup finds it.
						startMarker = (svgDocument.AppendToDefs(startArrow.Element() as SVGElement) as SVGMarkerElement);
						startMarker.WriteAttribute(StringTable.GetLiteral(898), startMarkerId);
					}
					element.WriteAttribute(StringTable.GetLiteral(1752), StringTable.GetLiteral(1780) + startMarkerId + StringTable.GetLiteral(762));
				}

				if (endArrow != null)
				{
					string endMarkerId = StringTable.GetLiteral(1794) + endArrow.Element().GetAttribute(StringTable.GetLiteral(898));
					SVGMarkerElement endMarker = svgDocument.SelectElementById(endMarkerId, new string[]
					{
						StringTable.GetLiteral(1736)
					}) as SVGMarkerElement;
					if (endMarker == null && endArrow.Element() is SVGElement)
					{
						endMarker = (svgDocument.AppendToDefs(endArrow.Element() as SVGElement) as SVGMarkerElement);

						// Unlike the start marker, each child of a newly added end marker gets an
						// extra transform appended to its existing transform text, so the end
						// arrow is drawn differently from the same arrow used at the start.
						for (int i = 0; i < endMarker.ChildElements.Count; i++)
						{
							SVGElement child = endMarker.ChildElements[i];
							if (child != null)
							{
								string transform = child.GetAttribute(StringTable.GetLiteral(1522));
								transform += StringTable.GetLiteral(1804);
								child.WriteAttribute(StringTable.GetLiteral(1522), transform);
							}
						}
						endMarker.WriteAttribute(StringTable.GetLiteral(898), endMarkerId);
					}
					element.WriteAttribute(StringTable.GetLiteral(1850), StringTable.GetLiteral(1780) + endMarkerId + StringTable.GetLiteral(762));
				}
			}

			if (element is SVGTextContentElement || element is SVGTextBlockElement)
			{
				// Text elements and text blocks take font name, size and the bold, italic and
				// underline flags from fontStyle; when a flag is off, the shared literal 1948 is
				// written instead of its on value.
				if (!element.HasAttribute(StringTable.GetLiteral(1874)))
				{
					element.WriteAttribute(StringTable.GetLiteral(1874), fontStyle.FontName);
				}

				if (!element.HasAttribute(StringTable.GetLiteral(1900)))
				{
					element.WriteAttribute(StringTable.GetLiteral(1900), fontStyle.Size.ToString(CultureInfo.InvariantCulture));
				}

				if (!element.HasAttribute(StringTable.GetLiteral(1922)))
				{
					element.WriteAttribute(StringTable.GetLiteral(1922), fontStyle.Bold ? StringTable.GetLiteral(1964) : StringTable.GetLiteral(1948));
				}

				if (!element.HasAttribute(StringTable.GetLiteral(1976)))
				{
					element.WriteAttribute(StringTable.GetLiteral(1976), fontStyle.Italic ? StringTable.GetLiteral(2000) : StringTable.GetLiteral(1948));
				}

				if (!element.HasAttribute(StringTable.GetLiteral(2016)))
				{
					element.WriteAttribute(StringTable.GetLiteral(2016), fontStyle.Underline ? StringTable.GetLiteral(2050) : StringTable.GetLiteral(1948));
				}
			}

			// Every element that is not text content, text blocks included, gets a text color and
			// horizontal and vertical alignment from TextStyle2.
			if (!(element is SVGTextContentElement))
			{
				if (!element.HasAttribute(StringTable.GetLiteral(2072)))
				{
					element.WriteAttribute(StringTable.GetLiteral(2072), ColorFormatter.ToPaintString(TextStyle2.TextColor));
				}

				if (!element.HasAttribute(StringTable.GetLiteral(2096)))
				{
					element.WriteAttribute(StringTable.GetLiteral(2096), EnumHelper.AlignmentText(TextStyle2.Alignment));
				}

				if (!element.HasAttribute(StringTable.GetLiteral(2122)))
				{
					element.WriteAttribute(StringTable.GetLiteral(2122), EnumHelper.VerticalAlignmentText(TextStyle2.VerticalAlignment));
				}
			}
		}

		/// <summary>
		/// Rounds all six elements to the given decimals and rebuilds the same Matrix in place:
		/// Reset gives the identity, and multiplying by the rounded matrix copies its values in.
		/// The argument itself is changed and returned, so no new instance is created. With
		/// decimals 2, an offset of 10.456 becomes 10.46.
		/// </summary>
		internal Matrix RoundMatrix(Matrix matrix, int decimals)
		{
			float m11 = (float)Math.Round((double)matrix.Elements[0], decimals);
			float m12 = (float)Math.Round((double)matrix.Elements[1], decimals);
			float m21 = (float)Math.Round((double)matrix.Elements[2], decimals);
			float m22 = (float)Math.Round((double)matrix.Elements[3], decimals);
			float dx = (float)Math.Round((double)matrix.Elements[4], decimals);
			float dy = (float)Math.Round((double)matrix.Elements[5], decimals);
			matrix.Reset();
			matrix.Multiply(new Matrix(m11, m12, m21, m22, dx, dy));
			return matrix;
		}

		/// <summary>
		/// The view matrix gives the zoom in Elements[0] and the screen position of the document
		/// origin. CalculateRulerStep picks a step, and a tenth of that step in pixels is the tick
		/// spacing used for the ruler texture. Labels fall on every tenth tick, which is once per
		/// step.
		/// </summary>
		private void PaintHorizontalRuler(object sender, PaintEventArgs e)
		{
			if (svgDocument == null || !ruler.Visible)
			{
				return;
			}

			using (Matrix matrix = CreateViewMatrix())
			{
				SizeF size = this.documentSize;
				float width = size.Width;
				float height = size.Height;
				PointF[] pts = new PointF[]
				{
					new PointF(0f, 0f),
					new PointF(width, height)
				};
				matrix.TransformPoints(pts);
				float scale = matrix.Elements[0];
				float step = CalculateRulerStep(scale);
				// Example: a step of 50 at zoom 2 gives ticks 10 pixels apart and labels every 100
				// pixels.
				float tickSpacing = (float)Math.Round((double)(step * scale / 10f), 3);
				using (TextureBrush textureBrush = this.CreateVerticalRuler(tickSpacing))
				{
					if (textureBrush != null)
					{
						using (StringFormat stringFormat = new StringFormat(StringFormat.GenericTypographic))
						{
							using (Font font = new Font(SystemInformation.MenuFont.Name, 7f))
							{
								using (Pen pen = new Pen(ControlPaint.DarkDark(this.CanvasFillColor), 1f))
								{
									pen.Alignment = PenAlignment.Center;
									textureBrush.ResetTransform();
									// The texture is shifted by the matrix's horizontal offset so
									// its ticks line up with the scrolled origin.
									textureBrush.TranslateTransform(matrix.OffsetX, 0f);
									e.Graphics.FillRectangle(textureBrush, 0, -1, this.Width - 1, RulerSize);
									float origin = pts[0].X;
									// Labels run right from the origin up to the control's right
									// edge; the second loop starts one step left of the origin and
									// stops once x drops below zero.
									for (int i = 0; (float)i * tickSpacing + origin <= (float)this.Width; i += 10)
									{
										float value = (float)FromPixels((float)i * tickSpacing, this.ruler.UnitType);
										// The pixel distance is converted by FromPixels into the
										// ruler unit and then divided by the zoom, so at zoom 2 a
										// point 100 pixels from the origin is labelled
										// FromPixels(100) / 2, rounded to a whole number.
										int label = (int)Math.Round((double)(value / scale), 0);
										e.Graphics.DrawString(label.ToString(), font, Brushes.Black, new RectangleF((float)i * tickSpacing + origin + 5f, 0f, 200f, 10f), stringFormat);
									}
									for (int i = -10; (float)i * tickSpacing + origin >= 0f; i -= 10)
									{
										e.Graphics.DrawString(Math.Round((double)((float)FromPixels((float)i * tickSpacing, this.ruler.UnitType) / scale), 0).ToString(), font, Brushes.Black, new RectangleF((float)i * tickSpacing + origin + 5f, 0f, 200f, 10f), stringFormat);
									}
									e.Graphics.DrawLine(pen, 0, RulerSize - 1, this.Width, RulerSize - 1);
									pen.DashStyle = DashStyle.Dot;
								}
							}
						}
					}
				}
				pts = null;
			}
		}

		/// <summary>
		/// Mirrors the horizontal ruler along y, using Elements[3] as the zoom and the matrix's
		/// vertical offset, with labels drawn in the vertical text direction.
		/// </summary>
		private void PaintVerticalRuler(object sender, PaintEventArgs e)
		{
			using (Matrix matrix = CreateViewMatrix())
			{
				SizeF size = this.documentSize;
				float width = size.Width;
				float height = size.Height;
				PointF[] array = new PointF[]
				{
					new PointF(0f, 0f),
					new PointF(width, height)
				};
				matrix.TransformPoints(array);
				float scale = matrix.Elements[3];
				float step = this.CalculateRulerStep(scale);
				float tickSpacing = (float)Math.Round((double)(step * scale / 10f), 3);
				using (TextureBrush textureBrush = this.CreateHorizontalRuler(tickSpacing))
				{
					if (textureBrush != null)
					{
						using (Pen pen = new Pen(Color.Black))
						{
							pen.Alignment = PenAlignment.Center;
							using (StringFormat stringFormat = new StringFormat(StringFormat.GenericDefault))
							{
								stringFormat.FormatFlags = StringFormatFlags.DirectionVertical;
								using (Font font = new Font(SystemInformation.MenuFont.Name, 7f))
								{
									textureBrush.ResetTransform();
									textureBrush.TranslateTransform(0f, matrix.OffsetY);
									e.Graphics.FillRectangle(textureBrush, -1, 0, this.RulerSize, this.Height - 1);
									float origin = array[0].Y;
									for (int i = 0; (float)i * tickSpacing + origin <= (float)this.Height; i += 10)
									{
										e.Graphics.DrawString(Math.Round((double)((float)VectorControl.FromPixels((float)i * tickSpacing, this.ruler.UnitType) / scale), 0).ToString(), font, Brushes.Black, new RectangleF(0f, (float)i * tickSpacing + origin + 5f, 30f, 100f), stringFormat);
									}
									for (int i = -10; (float)i * tickSpacing + origin >= 0f; i -= 10)
									{
										e.Graphics.DrawString(Math.Round((double)((float)VectorControl.FromPixels((float)i * tickSpacing, this.ruler.UnitType) / scale), 0).ToString(), font, Brushes.Black, new RectangleF(0f, (float)i * tickSpacing + origin + 5f, 30f, 100f), stringFormat);
									}
									e.Graphics.DrawLine(pen, this.RulerSize - 1, 0, this.RulerSize - 1, this.Height);
								}
							}
						}
					}
				}
				array = null;
			}
		}

		/// <summary>
		/// Paints the square where the rulers meet: a white fill, a border along the right and
		/// bottom edges, and a cross through the middle. With a RulerSize of 20, the cross lines
		/// sit at 9.
		/// </summary>
		private void PaintCorner(object sender, PaintEventArgs e)
		{
			Graphics graphics = e.Graphics;
			int size = this.RulerSize;
			int middle = size / 2 - 1;
			graphics.FillRectangle(Brushes.White, 0, 0, size, size);
			graphics.DrawLine(Pens.Black, size - 1, 0, size - 1, size - 1);
			graphics.DrawLine(Pens.Black, 0, size - 1, size - 1, size - 1);
			graphics.DrawLine(Pens.Black, middle, 0, middle, size - 1);
			graphics.DrawLine(Pens.Black, 0, middle, size - 1, middle);
        }

		/// <summary>
		/// Guide positions are cut to whole numbers before PointViewToClient maps them into the
		/// client area, and each guide spans the full height or width of the control. Nothing is
		/// drawn when guides are hidden or both lists are empty.
		/// </summary>
		private void PaintGuides(PaintEventArgs e)
		{
            if (guideSettings.Visible)
            {
                if (VerticalGuides.Count > 0 || HorizontalGuides.Count > 0)
                {
                    using (Pen pen = new Pen(guideSettings.Color, 1))
                    {
                        pen.DashStyle = DashStyle.Dash;
                        for (int i = 0; i < VerticalGuides.Count; i++)
                        {
                            int position = (int)VerticalGuides[i];
                            PointF pointF = this.PointViewToClient(new PointF((float)position, 0f));
                            e.Graphics.DrawLine(pen, (int)pointF.X, 0, (int)pointF.X, base.Height);
                        }
                        for (int j = 0; j < HorizontalGuides.Count; j++)
                        {
                            int position2 = (int)HorizontalGuides[j];
                            PointF pointF2 = this.PointViewToClient(new PointF(0f, (float)position2));
                            e.Graphics.DrawLine(pen, 0, (int)pointF2.Y, base.Width, (int)pointF2.Y);
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Matrix.Translate and Scale prepend by default, so a document point is zoomed first, then
		/// moved by the margin and the scroll. Example: zoom 2, left margin 10 and horizontal
		/// scroll 30 map x = 5 to 5*2 + 10 - 30 = -10. The caller owns and disposes the returned
		/// matrix.
		/// </summary>
		private Matrix CreateViewMatrix()
        {
			Matrix matrix = new Matrix();
			matrix.Translate(-GetScrollX(), -GetScrollY());
			matrix.Translate((float)GetCanvasMargin().Left, (float)GetCanvasMargin().Top);
			matrix.Scale(zoomFactor, zoomFactor);
			return matrix;
		}

	}
}
