/*
 * Keeps the selection outline of the control in step with the selected SVG elements, and maps
 * mouse positions to the handle, edge or body of that outline. UpdateOutline builds outlinePath
 * from the selected elements' paths and sets ExtraTransform and ViewMatrix, so that ViewMatrix
 * carries outline coordinates to control pixels; HitTest and InvalidateSelection read these
 * values. HandleSelectionChanged resets ExtraTransform and raises HasHitElement, so the next
 * outline rebuild also recomputes CenterPoint. ApplyTransform folds an interactive transform into
 * ExtraTransform and repaints the selection and its markers.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Drawing;
using Events;
using Operators;
using EldaLix.SVG;
using EldaLix.SVG.BasicShapes;
using EldaLix.SVG.ClipAndMask;
using EldaLix.SVG.Text;

namespace EldaLix.Forms
{
	public partial class VectorControl : ScrollableControl
	{
		/// <summary>
		/// Maps a control-space point to the part of the selection box under it. HandlePoints must
		/// hold at least eight points, clockwise from top-left (0) through top-middle, top-right,
		/// middle-right, bottom-right, bottom-middle and bottom-left to middle-left (7), as the
		/// scale cases pair them. Each point is taken to screen space by ViewMatrix. Handle, edge,
		/// rotation and translate hits are only found while the Transform operator is active;
		/// otherwise only the label square can hit. rotHandle is written only on a rotation hit.
		/// </summary>
		internal HitArea HitTest(PointF pt, ref int rotHandle)
		{
			if (HandlePoints.Length == 0)
			{
				return HitArea.None;
			}

			Operator ope = ActiveOperator;

			Point realPoint = Point.Round(pt);
			RectangleF pathBounds = this.outlinePath.GetBounds();
			// With empty outline bounds, a handle square is built only for a handle point other
			// than (0,0); the others stay RectangleF.Empty, whose Contains never matches.
			bool bolOrigin = pathBounds.IsEmpty;

			PointF[] points = (PointF[])HandlePoints.Clone();
			ViewMatrix.TransformPoints(points);
			int halfSize = HandleSize / 2;
			HitArea cornerPoint = HitArea.None;

			using (GraphicsPath curPath = new GraphicsPath())
			{
				using (GraphicsPath curPath2 = new GraphicsPath())
				{
					using (GraphicsPath curPath3 = new GraphicsPath())
					{
						using (GraphicsPath curPath4 = new GraphicsPath())
						{
							using (GraphicsPath curPath5 = new GraphicsPath())
							{
								using (GraphicsPath curPath6 = new GraphicsPath())
								{
									using (GraphicsPath curPath9 = outlinePath.Clone() as GraphicsPath)
									{
										// up left
										RectangleF r1 = RectangleF.Empty;
										if (!(HandlePoints[0].IsEmpty) || !bolOrigin)
										{
											// Each handle square is HandleSize + 2 pixels wide and
											// centred on its handle: with HandleSize 8, halfSize
											// is 4, so a handle at x = 100 covers x from 95 up to
											// 105.
											r1 = new RectangleF(points[0].X - halfSize - 1, points[0].Y - halfSize - 1, (HandleSize + 2), (HandleSize + 2));
										}
										RectangleF r3 = RectangleF.Empty;
										if (!(HandlePoints[2].IsEmpty) || !bolOrigin)
										{
											r3 = new RectangleF(points[2].X - halfSize - 1, points[2].Y - halfSize - 1, (HandleSize + 2), (HandleSize + 2));
										}
										RectangleF r2 = RectangleF.Empty;
										if (!(HandlePoints[1].IsEmpty) || !bolOrigin)
										{
											r2 = new RectangleF(points[1].X - halfSize - 1, points[1].Y - halfSize - 1, (HandleSize + 2), (HandleSize + 2));
										}
										RectangleF r4 = RectangleF.Empty;
										if (!(HandlePoints[7].IsEmpty) || !bolOrigin)
										{
											r4 = new RectangleF(points[7].X - halfSize - 1, points[7].Y - halfSize - 1, (HandleSize + 2), (HandleSize + 2));
										}
										RectangleF r5 = RectangleF.Empty;
										if (!(HandlePoints[6].IsEmpty) || !bolOrigin)
										{
											r5 = new RectangleF(points[6].X - halfSize - 1, points[6].Y - halfSize - 1, (HandleSize + 2), (HandleSize + 2));
										}
										RectangleF r6 = RectangleF.Empty;
										if (!(HandlePoints[3].IsEmpty) || !bolOrigin)
										{
											r6 = new RectangleF(points[3].X - halfSize - 1, points[3].Y - halfSize - 1, (HandleSize + 2), (HandleSize + 2));
										}
										RectangleF r7 = RectangleF.Empty;
										if (!(HandlePoints[5].IsEmpty) || !bolOrigin)
										{
											r7 = new RectangleF(points[5].X - halfSize - 1, points[5].Y - halfSize - 1, (HandleSize + 2), (HandleSize + 2));
										}
										RectangleF r8 = RectangleF.Empty;
										if (!(HandlePoints[4].IsEmpty) || !bolOrigin)
										{
											r8 = new RectangleF(points[4].X - halfSize - 1, points[4].Y - halfSize - 1, (HandleSize + 2), (HandleSize + 2));
										}

										// Edge paths run between corner handles: 0 to 6 is the
										// left edge, 2 to 4 the right, 0 to 2 the top and 6 to 4
										// the bottom. A line is added only when its two ends
										// differ.
										if (points[0] != points[6])
										{
											curPath.AddLine(points[0], points[6]);
										}
										if (points[2] != points[4])
										{
											curPath2.AddLine(points[2], points[4]);
										}
										if (points[0] != points[2])
										{
											curPath3.AddLine(points[0], points[2]);
										}
										if (points[6] != points[4])
										{
											curPath4.AddLine(points[6], points[4]);
										}
										// Each rotation ring is a 270-degree arc of radius 8
										// pixels around a handle. For the corners the start angle
										// is chosen so the missing quarter faces the inside of an
										// unrotated box: top-left spans 90 to 360, the open
										// quarter being lower-right. StartFigure keeps the arcs as
										// separate figures.
										if (!(HandlePoints[0].IsEmpty))
										{
											curPath5.AddArc(points[0].X - 8, points[0].Y - 8, 16, 16, 90, 270);
										}
										if (!(HandlePoints[2].IsEmpty))
										{
											curPath5.StartFigure();
											curPath5.AddArc(points[2].X - 8, points[2].Y - 8, 16, 16, -180, 270);
										}
										if (!(HandlePoints[4].IsEmpty))
										{
											curPath5.StartFigure();
											curPath5.AddArc(points[4].X - 8, points[4].Y - 8, 16, 16, -90, 270);
										}
										if (!(HandlePoints[6].IsEmpty))
										{
											curPath5.StartFigure();
											curPath5.AddArc(points[6].X - 8, points[6].Y - 8, 16, 16, 0, 270);
										}
										if (!(HandlePoints[1].IsEmpty))
										{
											curPath5.StartFigure();
											curPath5.AddArc(points[1].X - 8, points[1].Y - 8, 16, 16, 0, 270);
										}
										if (!(HandlePoints[3].IsEmpty))
										{
											curPath5.StartFigure();
											curPath5.AddArc(points[3].X - 8, points[3].Y - 8, 16, 16, 0, 270);
										}
										if (!(HandlePoints[5].IsEmpty))
										{
											curPath5.StartFigure();
											curPath5.AddArc(points[5].X - 8, points[5].Y - 8, 16, 16, 0, 270);
										}
										if (!(HandlePoints[7].IsEmpty))
										{
											curPath5.StartFigure();
											curPath5.AddArc(points[7].X - 8, points[7].Y - 8, 16, 16, 0, 270);
										}

										// The centre point is kept in outline coordinates, so it
										// goes through ViewMatrix like the handles; a centre that
										// lands on (0,0) on screen gets no ellipse.
										PointF[] centerPoints = new PointF[] { CenterPoint };
										ViewMatrix.TransformPoints(centerPoints);
										if (!(centerPoints[0].IsEmpty))
										{
											curPath6.AddEllipse(centerPoints[0].X - HandleSize / 2, centerPoints[0].Y - HandleSize / 2, (float)HandleSize, (float)HandleSize);
										}

										RectangleF pathBounds2 = this.outlinePath.GetBounds();
										// True when the outline has no width or no height, such as
										// a straight horizontal line; skew hits are then disabled.
										bool posVisible = pathBounds2.Width == 0 || pathBounds2.Height == 0;

										Pen colPen = new Pen(Color.Blue, (float)PenWidth);
										try
										{
											Pen wideColPen = new Pen(Color.Blue, (float)PenWidth + 3);
											try
											{
												// A single selected connection element turns off
												// scale, translate, skew and rotate hits, and the
												// centre-point hit below.
												bool isConnection = svgDocument.GetSelection().Count == 1 && (svgDocument.GetSelection()[0] is SVGConnectionElement);
												bool bolScale = ((transformMode & TransformBehavior.Scale) == TransformBehavior.Scale) && (!isConnection);
												bool bolTranslate = ((transformMode & TransformBehavior.Translate) == TransformBehavior.Translate) && (!isConnection);
												bool bolSkew = ((transformMode & TransformBehavior.Skew) == TransformBehavior.Skew) && (!isConnection);
												bool bolRotate = ((transformMode & TransformBehavior.Rotate) == TransformBehavior.Rotate) && (!isConnection);

												if (ope == Operator.Transform)
												{
													// The centre point wins over everything else, then
													// the scale squares, then the skew edges, the
													// rotation rings and finally the outline body.
													if (curPath6.IsVisible(realPoint) || curPath6.IsOutlineVisible(realPoint, colPen))
													{
														if (!(isConnection) && showCenterPointGrap)
														{
															cornerPoint = HitArea.CenterPoint;
														}
													}

													if (cornerPoint == HitArea.None)
													{
														// Middle handles are tested before corners, which
														// only matters when squares overlap on a small box.
														if (r4.Contains(realPoint) && bolScale != false)
														{
															cornerPoint = HitArea.ScaleMiddleLeft;
														}
														else if (r7.Contains(realPoint) && bolScale != false)
														{
															cornerPoint = HitArea.ScaleBottomMiddle;
														}
														else if (r2.Contains(realPoint) && bolScale != false)
														{
															cornerPoint = HitArea.ScaleTopMiddle;
														}
														else if (r6.Contains(realPoint) && bolScale != false)
														{
															cornerPoint = HitArea.ScaleMiddleRight;
														}
														else if (r1.Contains(realPoint) && bolScale != false)
														{
															cornerPoint = HitArea.ScaleTopLeft;
														}
														else if (r3.Contains(realPoint) && bolScale != false)
														{
															cornerPoint = HitArea.ScaleTopRight;
														}
														else if (r5.Contains(realPoint) && bolScale != false)
														{
															cornerPoint = HitArea.ScaleBottomLeft;
														}
														else if (r8.Contains(realPoint) && bolScale != false)
														{
															cornerPoint = HitArea.ScaleBottomRight;
														}
														else
														{
															// Edges are tested with a pen 3 units wider than the
															// drawing pen, giving a band of tolerance around
															// each edge line.
															if (curPath.IsVisible(realPoint) || curPath.IsOutlineVisible(realPoint, wideColPen))
															{
																if (posVisible == false)
																{
																	if (bolSkew)
																	{
																		return HitArea.SkewYLeft;
																	}
																}
															}
															if (curPath2.IsVisible(realPoint) || curPath2.IsOutlineVisible(realPoint, wideColPen))
															{
																if (posVisible == false)
																{
																	if (bolSkew)
																	{
																		cornerPoint = HitArea.SkewYRight;
																	}
																}
															}
															if (cornerPoint == HitArea.None && (curPath3.IsVisible(realPoint) || curPath3.IsOutlineVisible(realPoint, wideColPen)))
															{
																if (posVisible == false)
																{
																	if (bolSkew)
																	{
																		cornerPoint = HitArea.SkewXTop;
																	}
																}
															}
															if (cornerPoint == HitArea.None && (curPath4.IsVisible(realPoint) || curPath4.IsOutlineVisible(realPoint, wideColPen)))
															{
																if (posVisible == false)
																{
																	if (bolSkew)
																	{
																		cornerPoint = HitArea.SkewXBottom;
																	}
																}
															}
															// Rotation
															if (cornerPoint == HitArea.None && (curPath5.IsVisible(realPoint) || curPath5.IsOutlineVisible(realPoint, colPen)))
															{
																// Because the scale squares are tested first, a
																// rotation hit only happens in the part of a ring
																// that lies outside its handle square.
																if (bolRotate)
																{
																	rotHandle = 6;
																	cornerPoint = HitArea.Rotate;
																}
															}
															if (cornerPoint == HitArea.None && bolTranslate)
															{
																// curPath9 is a clone, so taking it into screen
																// space here leaves outlinePath in outline
																// coordinates.
																curPath9.Transform(ViewMatrix);
																if (IsHitOnPath(curPath9, realPoint))
																{
																	cornerPoint = HitArea.Translate;
																}
															}
														}
													}
												}
											}
											finally
											{
												if (wideColPen != null)
												{
													wideColPen.Dispose();
												}
											}
										}
										finally
										{
											if (colPen != null)
											{
												colPen.Dispose();
											}
										}
									}
								}
							}
						}
					}
				}
			}

			if (ContainsBranch)
			{
				// While the selection holds a branch with children, a hit area whose name starts
				// with either of two string-table literals is turned back into None.
				if (cornerPoint.ToString().StartsWith(Resources2.StringTable.GetLiteral(1494)) ||
					cornerPoint.ToString().StartsWith(Resources2.StringTable.GetLiteral(1510)))
				{
					cornerPoint = HitArea.None;
				}
			}

			// any labels?
			if (GetAllowResize())
			{
				// The label square is HandleSize wide and centred on the label point, and it is
				// checked after everything else, so it overrides any other hit.
				RectangleF offSetRect2 = new RectangleF(0, 0, 0, 0);
				PointF pt2 = GetLabelPoint();
				offSetRect2 = new RectangleF(pt2.X - halfSize, pt2.Y - halfSize, HandleSize, HandleSize);
				if (offSetRect2.Contains(realPoint))
				{
					return HitArea.LabelPoint;
				}
			}

			return cornerPoint;
		}

		/// <summary>
		/// Returns the renderer's label point of the first selected element in control coordinates.
		/// The selection must be non-empty and its first element an SVGTransformableElement. Only
		/// the view transform is applied, not ExtraTransform; it is cloned so disposing after use
		/// leaves the control's own matrix untouched.
		/// </summary>
		internal PointF GetLabelPoint()
		{
			PointF[] labelPoints = new PointF[] { ((svgDocument.GetSelection()[0] as SVGTransformableElement).SVGRenderer.CalcLabelPoint()) };

			Matrix transform = GetViewTransform().Clone();
			try
			{
				transform.TransformPoints(labelPoints);
				return labelPoints[0];
			}
			finally
			{
				if (transform != null)
				{
					transform.Dispose();
				}
			}
		}

		/// <summary>
		/// Rebuilds outlinePath, ExtraTransform, ViewMatrix and, when HasHitElement is set,
		/// CenterPoint from the given elements. It does nothing unless HasHitElement or
		/// ElementsResized is set, and clears both flags only once a rebuild completes.
		/// </summary>
		internal void UpdateOutline(SVGElementCollection svgElements)
		{
			if (this.outlinePath == null)
			{
				this.outlinePath = new GraphicsPath();
			}

			if (this.HasHitElement == false && this.ElementsResized == false)
			{
				return;
			}

			ContainsBranch = false;

			lock (this)
			{
				if (svgElements == null)
				{
					return;
				}
				if (svgElements.Count == 1)
				{
					// ContainsBranch is true only for a branch element that has at least one
					// child; an empty branch does not count.
					ContainsBranch = (svgElements[0] is SVGBranchElement) && (svgElements[0] as SVGBranchElement).ChildElements.Count > 0;
					if ((svgElements[0] is IPathProvider) && (svgElements[0] != GetDocument().RootElement))
					{
						// A text element not yet laid out leaves the outline and both flags
						// unchanged, so a later call rebuilds it.
						if ((svgElements[0] is SVGTextElement) && !(svgElements[0] as SVGTextContentElement).IsLayoutReady)
						{
							return;
						}
						else if (svgElements[0].ParentNode == null)
						{
							// A single element with no parent is dropped by clearing the whole
							// selection.
							svgElements.Clear();
							return;
						}

						GraphicsPath curPath = ((IPathProvider)svgElements[0]).GPath;
						outlinePath.Reset();
						if (curPath != null && curPath.PointCount > 1)
						{
							// The path is copied in the element's own coordinates, and
							// ExtraTransform becomes its total transform, so ViewMatrix alone maps
							// the outline to the screen. A path with fewer than two points leaves
							// the outline empty and ExtraTransform as it was.
							outlinePath.AddPath(curPath, false);
							outlinePath.FillMode = FillMode.Winding;
							ExtraTransform.Reset();
							ExtraTransform.Multiply((svgElements[0] as SVGTransformableElement).GetTotalTransform());
						}
					}
				}
				else
				{
					Matrix inverseMatrix = new Matrix();
					try
					{
						// For several elements, each path goes through its element's total
						// transform and then the inverse of the current ExtraTransform, so the
						// combined outline lives in ExtraTransform's space and ViewMatrix still
						// maps it to the screen.
						inverseMatrix.Multiply(ExtraTransform);
						inverseMatrix.Invert();
						outlinePath.Reset();

						SVGElement rootElement = GetDocument().RootElement;
						using (GraphicsPath elementPath = new GraphicsPath())
						{
							Matrix elementMatrix = new Matrix();
							try
							{
								for (int i = 0; i < svgElements.Count; i++)
								{
									SVGElement svgElement = svgElements[i];
									ContainsBranch = ContainsBranch || ((svgElement is SVGBranchElement) && (svgElement as SVGBranchElement).ChildElements.Count > 0);
									if (svgElement is IPathProvider
										&& (svgElement != rootElement))
									{
										IPathProvider pathElement = svgElement as IPathProvider;
										if (pathElement.GPath != null && pathElement.GPath.PointCount > 1)
										{
											if (!((pathElement is SVGTextContentElement) && (svgElement as SVGTextContentElement).IsLayoutReady == false))
											{
												if (svgElement.ParentNode == null)
												{
													// Detached elements are removed from the selection
													// itself; the decrement keeps the loop from skipping
													// the element that moves into this index.
													svgElements.Remove(svgElement);
													i--;
												}
												else
												{
													elementPath.Reset();
													elementMatrix.Reset();
													elementPath.AddPath(pathElement.GPath, false);
													elementMatrix.Multiply((svgElement as SVGTransformableElement).GetTotalTransform(), MatrixOrder.Append);
													elementMatrix.Multiply(inverseMatrix, MatrixOrder.Append);
													// Flattening before the transform turns curves into
													// line points, so the outline only holds line
													// segments when it is merged.
													elementPath.Flatten();
													elementPath.Transform(elementMatrix);
													if (elementPath.PointCount > 1)
													{
														outlinePath.StartFigure();
														outlinePath.AddPath(elementPath, false);
													}
												}
											}
										}
									}
								}
							}
							finally
							{
								if (elementMatrix != null)
								{
									elementMatrix.Dispose();
								}
							}
						}
					}
					finally
					{
						if (inverseMatrix != null)
						{
							inverseMatrix.Dispose();
						}
					}
				}

				outlinePath.Flatten();
				outlinePath.FillMode = FillMode.Winding;

				ViewMatrix.Reset();
				// Multiply prepends by default, so points pass through ExtraTransform first and
				// the view transform second.
				ViewMatrix.Multiply(GetViewTransform());
				ViewMatrix.Multiply(ExtraTransform);

				if (HasHitElement)
				{
					RectangleF size = outlinePath.GetBounds();
					// The centre is the middle of the outline bounds: bounds at (10, 20) of size
					// 40 by 60 give (30, 50). It is only recomputed when a hit element is flagged,
					// so a resize alone keeps a rotation centre set by SetRotationCenter.
					CenterPoint = new PointF(size.X + size.Width / 2.0f, size.Y + size.Height / 2.0f);
				}

				outlinePath.FillMode = FillMode.Winding;
				ElementsResized = false;
				HasHitElement = false;
			}
		}

		internal void RefreshOutline()
		{
			UpdateOutline(svgDocument.GetSelection());
		}

		/// <summary>
		/// Every selection change drops any pending extra transform and forces the next outline
		/// rebuild to recompute the centre.
		/// </summary>
		private void HandleSelectionChanged(object sender, ElementsEventArgs e)
		{
			ExtraTransform.Reset();
			HasHitElement = true;
			IsDetached = true;
			if (IsLoaded == false)
			{
				// Invalidating before and after the refresh repaints both the old outline area and
				// the new one.
				InvalidateSelection();
				RefreshOutline();
				InvalidateSelection();
			}

			try
			{
				if (this.propertyGrid != null)
				{
					if (svgDocument.GetSelection().Count > 0)
					{
						SVGElement[] curSelectedItems = new SVGElement[GetDocument().GetSelection().Count];
						GetDocument().GetSelection().CopyTo(curSelectedItems, 0);
						this.propertyGrid.SelectedObjects = curSelectedItems;
					}
					else
					{
						this.propertyGrid.SelectedObjects = null;
					}
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				// Errors from the property grid are swallowed so OnSelectionChange always runs.
				OnSelectionChange();
			}
		}

		/// <summary>
		/// Invalidates the screen area of the selection box, its handles, the anchor point and the
		/// selected elements' markers. A single text element not yet laid out only gets a padded
		/// rectangle around its path bounds invalidated, through its element matrix, and the
		/// outline is not used.
		/// </summary>
		internal void InvalidateSelection()
		{
			if (svgDocument.GetSelection().Count == 1 && svgDocument.GetSelection()[0] is SVGTextElement)
			{
				if (!((SVGTextContentElement)svgDocument.GetSelection()[0]).IsLayoutReady)
				{
					SVGTextElement textElement = svgDocument.GetSelection()[0] as SVGTextElement;
					using (GraphicsPath gp2 = new GraphicsPath())
					{
						GraphicsPath curPath = ((IPathProvider)textElement).GPath;
						if (curPath != null && curPath.PointCount > 2)
						{
							gp2.AddPath(curPath, false);
							RectangleF pathBounds = gp2.GetBounds();
							gp2.Reset();
							gp2.AddRectangle(new RectangleF(pathBounds.X - HandleSize, pathBounds.Y - HandleSize, pathBounds.Width + HandleSize * 3, pathBounds.Height + HandleSize * 3));
							gp2.Transform(GetElementMatrix(textElement));
							using (Region textRegion = new Region(gp2))
							{
								this.Invalidate(textRegion);
							}
						}
					}
					return;
				}
			}

			if (outlinePath.PointCount < 2)
			{
				return;
			}

			// Erase the origin point
			this.Invalidate(new Rectangle(((int)(AnchorPoint.X)) - 6, ((int)(AnchorPoint.Y)) - 6, 12, 12));

			using (GraphicsPath curPath = (GraphicsPath)outlinePath.Clone())
			{
				if (curPath.PointCount <= 1)
				{
					return;
				}
				RectangleF pathBounds = curPath.GetBounds();
				// Inflate empty sizes
				float dist = 0;
				float dist2 = 0;
				PointF[] pts = new PointF[] { new PointF(0, 0), new PointF(0, 1), new PointF(1, 0) };
				ViewMatrix.TransformPoints(pts);
				// dist and dist2 are the outline units covered by one screen pixel along x and y.
				// With a view scale of 4, the unit x vector becomes 4 pixels long, so dist is
				// 0.25; a zero-width outline then gets width 0.25, with X moved back by 0.125 to
				// stay centred.
				dist = (float)Math.Sqrt(Math.Pow(pts[2].X - pts[0].X, 2) + Math.Pow(pts[2].Y - pts[0].Y, 2));
				dist = 1.0f / dist;
				dist2 = (float)Math.Sqrt(Math.Pow(pts[1].Y - pts[0].Y, 2) + Math.Pow(pts[1].X - pts[0].X, 2));
				dist2 = 1.0f / dist2;
				pts = null;
				if (pathBounds.Width < dist)
				{
					pathBounds.X = pathBounds.X + (pathBounds.Width / 2.0f) - (dist / 2.0f);
					pathBounds.Width = dist;
				}
				if (pathBounds.Height < dist2)
				{
					pathBounds.Y = pathBounds.Y + (pathBounds.Height / 2.0f) - (dist2 / 2.0f);
					pathBounds.Height = dist2;
				}
				curPath.Reset();
				int midSize = HandleSize / 2;
				// X and Y move back by midSize * 4, which is 2 * HandleSize, and the size grows by
				// 4 * HandleSize, giving a margin of 2 * HandleSize on every side in outline
				// units.
				curPath.AddRectangle(new RectangleF(pathBounds.X - midSize * 4, pathBounds.Y - midSize * 4, pathBounds.Width + HandleSize * 4, pathBounds.Height + HandleSize * 4));
				curPath.Transform(ViewMatrix);

				if (OperatorClassifier.IsTransform(ActiveOperator))
				{
					PointF[] PtsF = (PointF[])HandlePoints.Clone();
					if (PtsF.Length != 0)
					{
						ViewMatrix.TransformPoints(PtsF);
						for (int i = 0; i < PtsF.Length; i++)
						{
							PointF p = PtsF[i];
							curPath.StartFigure();
							// While a transform operator is active, each handle also gets a
							// screen-space square of 2 * HandleSize around it, so handles drawn
							// outside the padded box are repainted too.
							curPath.AddRectangle(new RectangleF(p.X - HandleSize, p.Y - HandleSize, 2 * HandleSize, 2 * HandleSize));
						}
						PtsF = null;
					}
				}
				if (curPath.PointCount > 1)
				{
					// Winding fill makes the overlapping figures act as a union when the region is
					// built.
					curPath.FillMode = FillMode.Winding;
					using (Region selectionRegion = new Region(curPath))
					{
						this.Invalidate(selectionRegion);
					}
				}
			}
			ApplyTransformToAllElements();
			InvalidateAllMarkers();
		}

		internal void SetRotationCenter(PointF pt)
		{
			CenterPoint = pt;
		}

		/// <summary>
		/// Composes the transform into ExtraTransform in the given order and rebuilds ViewMatrix as
		/// the view transform with ExtraTransform applied first, so the invalidated area follows
		/// the outline's new position.
		/// </summary>
		internal void ApplyTransform(Matrix transform, MatrixOrder order)
		{
			ExtraTransform.Multiply(transform, order);
			ViewMatrix = GetViewTransform().Clone();
			ViewMatrix.Multiply(ExtraTransform);
			InvalidateSelection();
		}

		/// <summary>
		/// Invalidates the end and start marker areas of one element; nothing happens while the
		/// document is not idle or when the element is null.
		/// </summary>
		private void InvalidateMarkers(Control ctrl, SVGTransformableElement element, Matrix additionalMatrix, MatrixOrder matOrder)
		{
			if (!(svgDocument.IsIdle()))
			{
				return;
			}
			if (element == null)
			{
				return;
			}

			InvalidateMarkerRegion(ctrl, element.MarkerEnd, additionalMatrix, matOrder);
			InvalidateMarkerRegion(ctrl, element.MarkerStart, additionalMatrix, matOrder);
		}

		private void InvalidateAllMarkers()
		{
			if (!(svgDocument.IsIdle()))
			{
				return;
			}
			// Passes a null extra matrix, so each marker area is placed by its MarkerTransform
			// alone.
			SVGElementCollection svgElements = svgDocument.GetSelection();
			if (svgElements.Count > 0)
			{
				for (int i = 0; i < svgElements.Count; i++)
				{
					InvalidateMarkers(this, svgElements[i] as SVGTransformableElement, null, MatrixOrder.Append);
				}
			}
		}

		private void InvalidateMarker(SVGMarkerElement svgMarkerElement, Matrix additionalMatrix, MatrixOrder matOrder)
		{
			InvalidateMarkerRegion(this, svgMarkerElement, additionalMatrix, matOrder);
		}

		/// <summary>
		/// Invalidates the marker path bounds padded by one unit on every side. When
		/// additionalMatrix is given it is changed in place: with Append, MarkerTransform is
		/// prepended to it and so applied first.
		/// </summary>
		private void InvalidateMarkerRegion(Control ctrl, SVGMarkerElement svgMarkerElement, Matrix additionalMatrix, MatrixOrder matOrder)
		{
			if (!(svgDocument.IsIdle()))
			{
				return;
			}
			if (svgMarkerElement == null)
			{
				return;
			}

			using (GraphicsPath gp2 = svgMarkerElement.MarkerPath.Clone() as GraphicsPath)
			{
				RectangleF pathBounds = gp2.GetBounds();
				gp2.Reset();
				pathBounds.X -= 1;
				pathBounds.Y -= 1;
				pathBounds.Width += 2;
				pathBounds.Height += 2;
				gp2.AddRectangle(pathBounds);
				if (additionalMatrix != null)
				{
					additionalMatrix.Multiply(svgMarkerElement.MarkerTransform, matOrder == (MatrixOrder.Append) ? MatrixOrder.Prepend : MatrixOrder.Append);
					gp2.Transform(additionalMatrix);
				}
				else
				{
					gp2.Transform(svgMarkerElement.MarkerTransform);
				}

				using (Region markerRegion = new Region(gp2))
				{
					ctrl.Invalidate(markerRegion);
				}
			}
		}
	}
}
