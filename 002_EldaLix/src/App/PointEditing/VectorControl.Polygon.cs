/*
 * Lets the user create and reshape the vertex list of an SVG polygon or polyline on the canvas.
 * Hovering hit-tests vertices and edges in the element's own coordinates and picks a mode (create,
 * insert, remove, select or segment drag) that the next left press acts on. Dragging draws a
 * screen-space preview into primaryPath and fillPath, and the release applies the same offset in
 * element space. Each change to the working list polyPoints is written back through
 * UpdatePolygonPoints, which updates the element's attribute and commits undo records. OnPaint
 * reloads the list from the element when the document's active index changes, and draws the
 * outline and vertex squares.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using EldaLix.SVG.Document;
using EldaLix.SVG.DataType;
using EldaLix.SVG.BasicShapes;
using EldaLix.Forms;
using EldaLix.SVG.Interface;
using EditModes;
using UICursors;
using Operators;
using Resources2;
using EventArguments;
using Drawing;
using SvgEditing.Tools;

namespace App.PointEditing
{
	/// <summary>
	/// The mouse handlers depend on running in down, move, up order: up reads the isDragging flag
	/// and the screen-space MouseDownPoint that down leaves behind.
	/// </summary>
	internal class PointsEditTool : NodeEditTool
	{
		/// <summary>
		/// Element being edited. When null, the next left press in creation mode builds a new
		/// element. OnPaint clears it once the element has no parent.
		/// </summary>
		internal SVGPointsElement PointsElement;

		private SVGDocument doc;
		/// <summary>
		/// Hovered vertex index. For an edge it holds the index of the edge's end vertex: i for the
		/// edge from i-1 to i, and the point count for a polygon's closing edge. It is -1 when
		/// nothing is hovered.
		/// </summary>
		private int selectedPointIndex;
		/// <summary>
		/// Boxed int indices of selected vertices. They can point past the list's end after a
		/// removal, so readers bound-check them.
		/// </summary>
		private ArrayList selectedPoints;
		/// <summary>
		/// Working vertex list in element coordinates. Every change to it is followed by
		/// UpdatePolygonPoints so that the document sees it.
		/// </summary>
		private SVGPointList polyPoints;
		/// <summary>
		/// Last point string written by UpdatePolygonPoints.
		/// </summary>
		private String oldPointList;
		/// <summary>
		/// Document active index seen at the last paint. A mismatch makes OnPaint reload polyPoints
		/// and clear the selection, so -1 forces a reload unless GetActiveIndex itself returns -1.
		/// </summary>
		internal int CachedVersion;

		internal PointsEditTool(VectorControl control) : base(control)
		{
			this.selectedPointIndex = -1;
			this.selectedPoints = new ArrayList();
			this.polyPoints = new SVGPointList(new SVGPoint[0]);
			this.oldPointList = String.Empty;
			this.CachedVersion = -1;
			this.doc = this.canvas.GetDocument();
			this.CurrentState = EditMode.PointCreation;
		}

		/// <summary>
		/// Attaches to an existing element and works on its Points list.
		/// </summary>
		internal PointsEditTool(VectorControl control, SVGPointsElement polygon) : this(control)
		{
			this.PointsElement = polygon;
			this.polyPoints = polygon.Points;
			this.CurrentState = EditMode.PointCreation;
		}

		/// <summary>
		/// Drops references and makes the canvas content visible again before the base cleanup.
		/// </summary>
		public override void Dispose()
		{
			this.selectedPoints = null;
			this.oldPointList = null;
			this.polyPoints = null;
			this.canvas.SetContentVisible(true);
			base.Dispose();
		}

		internal override Boolean IsSnapEnabled()
		{
			return true;
		}

		/// <summary>
		/// Handles can be dragged only while no element is attached.
		/// </summary>
		internal override Boolean CanDragHandles()
		{
			return this.PointsElement == null;
		}

		/// <summary>
		/// Applies a requested mode and sets its cursor. Creation, insert and remove modes need the
		/// current operator to be polygon or polyline; otherwise the state falls to None, and
		/// OnMouseDown ignores presses made in None.
		/// </summary>
		private void SetMouseState(EditMode state)
		{
			EditMode newState = state;

			switch (state)
			{
				case EditMode.PointCreation:
					if (OperatorClassifier.IsPolygonOrPolyline(this.canvas.CurrentOperator))
					{
						this.canvas.Cursor = CursorCatalog.CustomCursor39;
						break;
					}
					else
					{
						newState = EditMode.None;
					}
					break;
				// The cursor is left as it is.
				case EditMode.PointDrag:
					break;
				case EditMode.PointInsert:
					if (OperatorClassifier.IsPolygonOrPolyline(this.canvas.CurrentOperator))
					{
						this.canvas.Cursor = CursorCatalog.CustomCursor35;
						break;
					}
					else
					{
						newState = EditMode.None;
					}
					break;
				case EditMode.PointRemove:
					if (OperatorClassifier.IsPolygonOrPolyline(this.canvas.CurrentOperator))
					{
						this.canvas.Cursor = CursorCatalog.CustomCursor36;
					}
					else
					{
						newState = EditMode.None;
					}
					break;
				// A hovered vertex gets a different cursor.
				case EditMode.PointSelect:
					this.canvas.Cursor = CursorCatalog.CustomCursor06;
					if (this.selectedPointIndex >= 0)
					{
						this.canvas.Cursor = CursorCatalog.CustomCursor27;
					}
					break;
				case EditMode.SegmentDrag:
					this.canvas.Cursor = CursorCatalog.CustomCursor37;
					break;
			}
			this.CurrentState = newState;
		}

		/// <summary>
		/// Only a left press in a mode other than None starts a drag. The press is mapped into
		/// element space, or into view space when nothing is attached, before the current mode acts
		/// on it.
		/// </summary>
		protected override void OnMouseDown(System.Object sender, MouseEventArgs e)
		{
			if (!this.CheckCursorTarget())
			{
				return;
			}

			if (e.Button == MouseButtons.Left)
			{
				if (this.CurrentState != EditMode.None)
				{
					this.isDragging = true;
				}
				else
				{
					return;
				}
			}
			else
			{
				return;
			}

			try
			{
				Matrix ctm = null;

				// The element matrix maps element coordinates to the screen. With no element, the
				// view transform is cloned so that inverting the clone leaves the canvas transform
				// unchanged.
				if (this.PointsElement != null)
				{
					ctm = this.canvas.GetElementMatrix(this.PointsElement);
				}
				else
				{
					ctm = this.canvas.GetViewTransform().Clone();
				}

				// A singular matrix, such as one with zero scale, cannot map the press back, so
				// the press is dropped.
				if (!ctm.IsInvertible)
				{
					return;
				}

				ctm.Invert();

				PointF[] points = new PointF[] { new PointF(e.X, e.Y) };
				ctm.TransformPoints(points);
				this.MouseDownPoint = points[0];

				Boolean shouldRefresh = false;

				// With no element, a press always tries to start a new one. SetMouseState turns
				// this into None for other operators.
				if (this.PointsElement == null)
				{
					this.SetMouseState(EditMode.PointCreation);
				}

				switch (this.CurrentState)
				{
					case EditMode.PointCreation:
						Boolean createNew = false;

						if (this.PointsElement == null)
						{
							createNew = true;
						}

						if (createNew)
						{
							String polyTag = null;

							// The tag that is created depends on whether the current operator is
							// Polygon.
							if (this.canvas.CurrentOperator == Operator.Polygon)
							{
								polyTag = StringTable.GetLiteral(2704);
							}
							else
							{
								polyTag = StringTable.GetLiteral(2768);
							}

							this.PointsElement = (SVGPointsElement)(this.canvas.GetDocument().CreateElement(this.canvas.GetDocument().Prefix, polyTag, this.canvas.GetDocument().NamespaceURI));

							polyTag = null;
							this.polyPoints = new SVGPointList(new SVGPoint[0]);
						}

						// The new vertex becomes the only selection. Its index is the count before
						// appending, e.g. 3 when three points already exist.
						this.selectedPoints.Clear();
						this.selectedPoints.Add(this.polyPoints.NumberOfItems);
						this.polyPoints.AppendItem(new SVGPoint(this.MouseDownPoint.X, this.MouseDownPoint.Y));

						shouldRefresh = true;
						break;
					// Inserts before the hovered edge's end vertex, which puts the new point
					// between i-1 and i. On a polygon's closing edge the index equals the count,
					// so the point is appended after the last vertex, e.g. index 4 on a 4-point
					// polygon.
					case EditMode.PointInsert:
						if (this.PointsElement != null)
						{
							this.selectedPoints.Clear();

							if ((this.selectedPointIndex >= 0 && this.selectedPointIndex < this.polyPoints.NumberOfItems) || ((this.selectedPointIndex == this.polyPoints.NumberOfItems) && (this.PointsElement is SVGPolygonElement)))
							{
								this.selectedPoints.Add(this.selectedPointIndex);
								this.polyPoints.InsertItemBefore(new SVGPoint(this.MouseDownPoint.X, this.MouseDownPoint.Y), this.selectedPointIndex);
								shouldRefresh = true;
							}
						}
						break;
					// Removes the hovered vertex.
					case EditMode.PointRemove:
						if (this.PointsElement != null && this.selectedPointIndex >= 0 && this.selectedPointIndex < this.PointsElement.Points.NumberOfItems)
						{
							this.polyPoints.RemoveItem(this.selectedPointIndex);
							shouldRefresh = true;
						}
						break;
					// Pressing a vertex that is already selected keeps the whole selection so it
					// can move together. Pressing another vertex replaces the selection. Pressing
					// empty space clears it, which leads to a rubber-band selection on drag and
					// release.
					case EditMode.PointSelect:
						if (this.selectedPointIndex >= 0)
						{
							if (!this.selectedPoints.Contains(this.selectedPointIndex))
							{
								this.selectedPoints.Clear();
								this.selectedPoints.Add(this.selectedPointIndex);
							}
						}
						else
						{
							this.selectedPoints.Clear();
						}
						break;
				}

				points = null;
				ctm.Dispose();
				ctm = null;

				if (shouldRefresh)
				{
					// Writes the list to the document. On the first point this also imports the
					// newly created element.
					this.UpdatePolygonPoints();
				}

				// From here on MouseDownPoint holds screen coordinates, which the drag preview and
				// OnMouseUp expect.
				this.MouseDownPoint = new PointF(e.X, e.Y);
			}
			catch { return; }
		}

		/// <summary>
		/// With no button held, hit-tests the cursor and picks the mode for the next press. With
		/// the left button held during a drag, rebuilds the preview paths.
		/// </summary>
		protected override void OnMouseMove(System.Object sender, MouseEventArgs e)
		{
			try
			{
				if (!this.CheckCursorTarget())
				{
					return;
				}

				// Cursor and vertices are compared in element coordinates, so the 3-unit tolerance
				// and the 3-wide detection pen are measured in element units, not pixels.
				if (e.Button == MouseButtons.None && this.PointsElement != null)
				{
					this.mouseUpSeen = true;

					PointF[] p = new PointF[] { new PointF(e.X, e.Y) };
					Matrix ctm = this.canvas.GetElementMatrix(this.PointsElement);

					try
					{
						ctm.Invert();
						ctm.TransformPoints(p);

						PointF curPoint = p[0];
						PointF[] pList = this.polyPoints.GetGDIPoints();
						this.selectedPointIndex = -1;

						GraphicsPath gp = new GraphicsPath();
						Pen lineDetectionPen = new Pen(Color.Black, 3);
						for (int i = 0; i < pList.Length; i++)
						{
							PointF pe = pList[i];

							// A vertex wins over the edges touching it. Vertex i is tested before
							// the edge ending at i (same pass) and before the edge starting at i
							// (next pass).
							if ((Math.Abs(pe.X - curPoint.X) <= 3) && (Math.Abs(pe.Y - curPoint.Y) <= 3))
							{
								this.selectedPointIndex = i;

								// Ctrl or the node-edit operator selects vertices; otherwise
								// hovering a vertex arms its removal.
								if ((Control.ModifierKeys & Keys.Control) == Keys.Control || this.canvas.CurrentOperator == Operator.NodeEdit)
								{
									this.SetMouseState(EditMode.PointSelect);
								}
								else
								{
									this.SetMouseState(EditMode.PointRemove);
								}

								this.lastPoint = pe;
								lineDetectionPen.Dispose();
								gp.Dispose();
								pList = null;
								p = null;
								return;
							}

							PointF prevPoint = PointF.Empty;

							if ((i - 1) >= 0)
							{
								prevPoint = pList[(i - 1)];
							}

							if (i > 0)
							{
								// Zero-length edges are skipped.
								if (prevPoint != pe)
								{
									gp.Reset();
									gp.AddLine(prevPoint, pe);

									if (gp.IsOutlineVisible(curPoint, lineDetectionPen))
									{
										// The edge from i-1 to i is recorded by its end index i.
										this.selectedPointIndex = i;

										if ((Control.ModifierKeys & Keys.Control) == Keys.Control || this.canvas.CurrentOperator == Operator.NodeEdit)
										{
											this.SetMouseState(EditMode.SegmentDrag);
										}
										else
										{
											this.SetMouseState(EditMode.PointInsert);
										}

										lineDetectionPen.Dispose();
										gp.Dispose();
										lineDetectionPen.Dispose();
										gp.Dispose();
										pList = null;
										p = null;
										return;
									}
								}
							}

							// On the last pass a polygon also tests its closing edge between the
							// last and first vertices. This needs at least two points and records
							// the point count as the index.
							if (i == (pList.Length - 1) && (this.PointsElement is SVGPolygonElement))
							{
								if (i == (pList.Length - 1))
								{
									prevPoint = pList[0];
								}

								if (i > 0)
								{
									if (prevPoint != pe)
									{
										gp.Reset();
										gp.AddLine(prevPoint, pe);

										if (gp.IsOutlineVisible(curPoint, lineDetectionPen))
										{
											this.selectedPointIndex = pList.Length;

											if ((Control.ModifierKeys & Keys.Control) == Keys.Control || this.canvas.CurrentOperator == Operator.NodeEdit)
											{
												this.SetMouseState(EditMode.SegmentDrag);
											}
											else
											{
												this.SetMouseState(EditMode.PointInsert);
											}

											lineDetectionPen.Dispose();
											gp.Dispose();
											lineDetectionPen.Dispose();
											gp.Dispose();
											pList = null;
											p = null;
											return;
										}
									}
								}
							}
						}
						lineDetectionPen.Dispose();
						gp.Dispose();
						lineDetectionPen.Dispose();
						gp.Dispose();
						p = null;

						// Nothing was hit. Ctrl or node edit gives select mode; otherwise creation
						// mode continues from the last vertex, and that vertex's screen position
						// becomes the canvas DragOrigin.
						if ((Control.ModifierKeys & Keys.Control) == Keys.Control || this.canvas.CurrentOperator == Operator.NodeEdit)
						{
							this.SetMouseState(EditMode.PointSelect);
						}
						else
						{
							if (pList.Length > 0)
							{
								PointF[] posPoints = new PointF[] { pList[pList.Length - 1] };
								this.canvas.GetElementMatrix(this.PointsElement).TransformPoints(posPoints);
								this.canvas.DragOrigin = Point.Round(posPoints[0]);
								posPoints = null;
							}
							this.SetMouseState(EditMode.PointCreation);
							this.mouseUpSeen = false;
						}

						pList = null;
					}
					finally
					{
						if (ctm != null)
						{
							ctm.Dispose();
						}
					}
				}
				else if (e.Button == MouseButtons.Left && this.isDragging && this.PointsElement != null && this.CurrentState != EditMode.None)
				{
					PointF[] points = this.polyPoints.GetGDIPoints();
					if (points.Length > 0)
					{
						this.canvas.GetElementMatrix(this.PointsElement).TransformPoints(points);
					}
					Matrix mouseTranslate = new Matrix();
					mouseTranslate.Translate(e.X - this.MouseDownPoint.X, e.Y - this.MouseDownPoint.Y);
					// Half the handle size: with HandleSize 8, each moved vertex gets a square 8
					// pixels wide.
					int selectionSize = this.canvas.HandleSize / 2;
					switch (this.CurrentState)
					{
						case EditMode.PointSelect:
							if (this.PointsElement != null)
							{
								this.InvalidatePath(this.primaryPath);
								this.InvalidatePath(this.fillPath);
								this.primaryPath.Reset();
								this.fillPath.Reset();

								// Each selected vertex is drawn moved and joined to its
								// neighbours. A neighbour is moved too only if it is also
								// selected. Polylines have no neighbour before index 0 or after
								// the last index, while polygons wrap around.
								foreach (int index in this.selectedPoints)
								{
									if (index >= 0 && index <= points.Length - 1)
									{
										PointF point = points[index];
										PointF[] posPoints = new PointF[] { point };
										mouseTranslate.TransformPoints(posPoints);
										point = (posPoints[0]);

										PointF prevPoint = PointF.Empty;
										PointF nextPoint = PointF.Empty;

										int prevPointIndex = (index - 1);
										if ((index - 1) >= 0 && (index - 1) < points.Length)
										{
											prevPoint = points[index - 1];
										}
										else if (index == 0 && index < points.Length && (this.PointsElement is SVGPolygonElement))
										{
											prevPointIndex = points.Length - 1;
											prevPoint = points[points.Length - 1];
										}

										int nextPointIndex = (index + 1);
										if ((index + 1) >= 0 && (index + 1) < points.Length)
										{
											nextPoint = points[index + 1];
										}
										else if (index == points.Length - 1 && index >= 0 && (this.PointsElement is SVGPolygonElement))
										{
											nextPointIndex = 0;
											nextPoint = points[0];
										}

										this.fillPath.AddRectangle(new RectangleF(point.X - selectionSize, point.Y - selectionSize, 2 * selectionSize, 2 * selectionSize));

										this.primaryPath.StartFigure();
										if (prevPointIndex >= 0)
										{
											if (this.selectedPoints.Contains(prevPointIndex))
											{
												PointF[] prev = new PointF[] { prevPoint };
												mouseTranslate.TransformPoints(prev);
												prevPoint = prev[0];
											}

											this.primaryPath.AddLine(prevPoint, point);
										}

										if (nextPointIndex < points.Length)
										{
											if (this.selectedPoints.Contains(nextPointIndex))
											{
												PointF[] next = new PointF[] { nextPoint };
												mouseTranslate.TransformPoints(next);
												nextPoint = next[0];
											}
											this.primaryPath.AddLine(point, nextPoint);
										}
									}
								}

								// With no selection, a rubber-band rectangle is drawn from the
								// press point to the cursor. x and y take the near corner, and
								// width and height first hold the far corner, e.g. press (50,20)
								// and cursor (10,40) give (10,20,40,20).
								if (this.selectedPoints.Count == 0)
								{
									float x = (float)Math.Min(e.X, this.MouseDownPoint.X);
									float y = (float)Math.Min(e.Y, this.MouseDownPoint.Y);

									float width = (float)Math.Max(e.X, this.MouseDownPoint.X);
									float height = (float)Math.Max(e.Y, this.MouseDownPoint.Y);

									this.primaryPath.AddRectangle(new RectangleF(x, y, width - x, height - y));
								}

								this.InvalidatePath(this.primaryPath);
								this.InvalidatePath(this.fillPath);
							}
							break;
						// Moves both ends of the hovered edge and joins each end to its fixed
						// outer neighbour. nextPoint is the start vertex's other neighbour and
						// nnextPoint is the end vertex's; both wrap only for polygons with more
						// than two points.
						case EditMode.SegmentDrag:
							if (this.PointsElement != null)
							{
								this.InvalidatePath(this.primaryPath);
								this.InvalidatePath(this.fillPath);
								this.primaryPath.Reset();
								this.fillPath.Reset();

								if (this.selectedPointIndex > 0 && this.selectedPointIndex <= points.Length)
								{
									PointF prevPoint, curPoint, nextPoint, nnextPoint;
									prevPoint = curPoint = nextPoint = nnextPoint = PointF.Empty;

									if (this.selectedPointIndex < points.Length)
									{
										curPoint = points[this.selectedPointIndex];
										prevPoint = points[this.selectedPointIndex - 1];

										if ((this.selectedPointIndex - 2) >= 0)
										{
											nextPoint = points[this.selectedPointIndex - 2];
										}
										else if (this.PointsElement is SVGPolygonElement && points.Length > 2)
										{
											nextPoint = points[points.Length - 1];
										}

										if ((this.selectedPointIndex + 1) < points.Length)
										{
											nnextPoint = points[this.selectedPointIndex + 1];
										}
										else if (this.PointsElement is SVGPolygonElement && points.Length > 2)
										{
											nnextPoint = points[0];
										}
									}
									else if (this.PointsElement is SVGPolygonElement)
									{
										curPoint = points[points.Length - 1];
										prevPoint = points[0];
										nextPoint = points[1];
										nnextPoint = points[points.Length - 2];
									}

									PointF[] tmp = new PointF[] { curPoint, prevPoint };
									mouseTranslate.TransformPoints(tmp);
									curPoint = tmp[0];
									prevPoint = tmp[1];

									// Neighbours that were never set stay Empty and are not drawn.
									if (!nextPoint.IsEmpty)
									{
										this.primaryPath.AddLine(nextPoint, prevPoint);
									}
									this.primaryPath.AddLine(prevPoint, curPoint);
									if (!nnextPoint.IsEmpty)
									{
										this.primaryPath.AddLine(curPoint, nnextPoint);
									}

									this.fillPath.AddRectangle(new RectangleF(curPoint.X - selectionSize, curPoint.Y - selectionSize, 2 * selectionSize, 2 * selectionSize));
									this.fillPath.AddRectangle(new RectangleF(prevPoint.X - selectionSize, prevPoint.Y - selectionSize, 2 * selectionSize, 2 * selectionSize));
								}

								this.InvalidatePath(this.primaryPath);
								this.InvalidatePath(this.fillPath);
							}
							break;
					}

					mouseTranslate.Dispose();
					mouseTranslate = null;
					points = null;
				}
			}
			catch { return; }
		}

		/// <summary>
		/// The screen offset between press and release is turned into element units by mapping both
		/// ends through the inverted element matrix. For example, a 10-pixel drag on an element
		/// drawn at 2x moves points by 5 units.
		/// </summary>
		protected override void OnMouseUp(System.Object sender, MouseEventArgs e)
		{
			try
			{
				if (!this.CheckCursorTarget())
				{
					return;
				}

				Boolean operation = false;

				if (e.Button == MouseButtons.Left && this.isDragging && this.PointsElement != null && this.CurrentState != EditMode.None)
				{
					Matrix ctm = this.canvas.GetElementMatrix(this.PointsElement);
					ctm.Invert();

					Matrix mouseTranslate = new Matrix();

					PointF[] points = new PointF[] { new PointF(e.X, e.Y), this.MouseDownPoint };
					ctm.TransformPoints(points);
					mouseTranslate.Translate(points[0].X - points[1].X, points[0].Y - points[1].Y);

					PointF[] pOrigPoints = this.polyPoints.GetGDIPoints();
					Boolean shouldRefreshPolygon = false;

					switch (this.CurrentState)
					{
						case EditMode.SegmentDrag:
							if (this.PointsElement != null)
							{
								this.InvalidatePath(this.primaryPath);

								// Both ends of the hovered edge move by the same offset. An index
								// equal to the count means a polygon's closing edge, so the last
								// and first points move.
								if (this.selectedPointIndex > 0 && this.selectedPointIndex <= this.polyPoints.NumberOfItems)
								{
									PointF curPoint, prevPoint;
									curPoint = prevPoint = PointF.Empty;

									if (this.selectedPointIndex < pOrigPoints.Length)
									{
										curPoint = pOrigPoints[this.selectedPointIndex];
										prevPoint = pOrigPoints[this.selectedPointIndex - 1];

										points = new PointF[] { curPoint, prevPoint };
										mouseTranslate.TransformPoints(points);

										this.polyPoints.ReplaceItem(new SVGPoint(points[0].X, points[0].Y), this.selectedPointIndex);
										this.polyPoints.ReplaceItem(new SVGPoint(points[1].X, points[1].Y), this.selectedPointIndex - 1);
									}
									else if (this.PointsElement is SVGPolygonElement)
									{
										curPoint = pOrigPoints[pOrigPoints.Length - 1];
										prevPoint = pOrigPoints[0];

										points = new PointF[] { curPoint, prevPoint };
										mouseTranslate.TransformPoints(points);

										this.polyPoints.ReplaceItem(new SVGPoint(points[0].X, points[0].Y), this.polyPoints.NumberOfItems - 1);
										this.polyPoints.ReplaceItem(new SVGPoint(points[1].X, points[1].Y), 0);
									}
									shouldRefreshPolygon = true;
								}
							}
							break;
						case EditMode.PointSelect:
							if (this.PointsElement != null)
							{
								this.InvalidatePath(this.primaryPath);
								foreach (int index in this.selectedPoints)
								{
									// Each index comes from a selection made on this list or from
									// Ctrl+A; a point removed since then can leave an index past
									// pOrigPoints, which is skipped as the drag preview skips it.
									if (index < 0 || index >= pOrigPoints.Length)
									{
										continue;
									}
									points = new PointF[] { pOrigPoints[index] };
									mouseTranslate.TransformPoints(points);
									this.polyPoints.ReplaceItem(new SVGPoint(points[0].X, points[0].Y), index);
									shouldRefreshPolygon = true;
								}

								// Nothing was selected at press time, so the rubber band is mapped
								// into element space and every vertex inside it is selected.
								if (this.selectedPoints.Count == 0)
								{
									points = new PointF[] { this.MouseDownPoint, new PointF(e.X, e.Y) };
									ctm.TransformPoints(points);
									PointF curPoint = points[1];
									PointF prevPoint = points[0];

									float x = (float)Math.Min(curPoint.X, prevPoint.X);
									float y = (float)Math.Min(curPoint.Y, prevPoint.Y);

									float width = (float)Math.Max(curPoint.X, prevPoint.X);
									float height = (float)Math.Max(curPoint.Y, prevPoint.Y);

									RectangleF selectionRectangle = new RectangleF(x, y, width - x, height - y);

									int pointIndex = 0;
									foreach (PointF point in pOrigPoints)
									{
										if (selectionRectangle.Contains(point))
										{
											this.selectedPoints.Add(pointIndex);
										}
										pointIndex++;
									}

									// An empty rubber band hands the click to the owner tool once
									// the drag state has been reset below.
									if (this.selectedPoints.Count == 0 && this.OwnerTool != null)
									{
										operation = true;
									}
								}
							}
							break;
					}

					if (shouldRefreshPolygon)
					{
						this.UpdatePolygonPoints();
					}

					pOrigPoints = null;
					points = null;
					mouseTranslate.Dispose();
					mouseTranslate = null;
					ctm.Dispose();
					ctm = null;
				}

				// Runs after any release, with or without a drag: it ends the drag and clears the
				// preview.
				this.isDragging = false;
				this.primaryPath.Reset();
				this.canvas.Invalidate();

				if (operation)
				{
					this.OwnerTool.SelectAt(new PointF(e.X, e.Y));
				}

				this.canvas.SetContentVisible(true);
				this.canvas.DragOrigin = new Point(e.X, e.Y);
			}
			catch { return; }
		}

		protected override void OnToolEvent(System.Object sender, ElementValueEventArgs e)
		{
		}

		/// <summary>
		/// Paints on top of the base paths: the outline, the polygon's closing line, and one square
		/// per vertex.
		/// </summary>
		protected override void OnPaint(System.Object sender, PaintEventArgs e)
		{
			try
			{
				this.DrawPaths(e);
				e.Graphics.SmoothingMode = SmoothingMode.HighQuality;

				// An element that was removed from the document is dropped together with its
				// points.
				if (this.PointsElement != null && this.PointsElement.ParentNode == null)
				{
					this.PointsElement = null;
					this.polyPoints.Clear();
				}

				if (this.PointsElement != null)
				{
					// The active index changed since the last paint, so vertices are reloaded from
					// the element and the selection is cleared because its indices may no longer
					// match.
					if (this.CachedVersion != this.canvas.GetDocument().GetActiveIndex())
					{
						if (this.PointsElement != null && this.PointsElement.ParentNode == null)
						{
							this.PointsElement = null;
						}

						this.selectedPoints.Clear();

						if (this.PointsElement != null)
						{
							this.polyPoints = new SVGPointList(this.PointsElement.Points.GetPoints());
						}
						else
						{
							this.polyPoints.Clear();
						}
					}

					PointF[] pList = this.polyPoints.GetGDIPoints();
					// An empty list returns before the index is recorded, so the same check runs
					// again on the next paint.
					if (pList.Length == 0)
					{
						return;
					}
					this.canvas.GetElementMatrix(this.PointsElement).TransformPoints(pList);

					if (pList.Length > 1)
					{
						e.Graphics.DrawLines(this.canvas.CenterPen, pList);
						if (this.PointsElement is SVGPolygonElement)
						{
							e.Graphics.DrawLine(this.canvas.CenterPen, pList[0], pList[pList.Length - 1]);
						}
					}

					// Each vertex square spans twice this size. With HandleSize 9, integer
					// division gives 6 and a 12-pixel square.
					int ptRectSize = this.canvas.HandleSize * 2 / 3;
					using (Brush pointRect = new SolidBrush(this.canvas.SnapColor))
					{
						using (Pen pointRegionOutline = new Pen(ControlPaint.DarkDark(this.canvas.SnapColor), 1))
						{
							for (int i = 0; i < pList.Length; i++)
							{
								PointF p = pList[i];
								// The hovered point is drawn filled too, without joining the selection.
								Boolean isSelected = this.selectedPoints.Contains(i) || i == this.selectedPointIndex;

								e.Graphics.DrawRectangle(pointRegionOutline, p.X - ptRectSize, p.Y - ptRectSize, 2 * ptRectSize, 2 * ptRectSize);
								e.Graphics.FillRectangle((isSelected ? pointRect : this.canvas.BackgroundBrush), p.X - ptRectSize, p.Y - ptRectSize, 2 * ptRectSize, 2 * ptRectSize);
							}
							pList = null;
						}
					}
				}

				// Recorded after each completed paint, so only the first paint after an index
				// change reloads.
				this.CachedVersion = this.canvas.GetDocument().GetActiveIndex();
			}
			catch { return; }
		}

		/// <summary>
		/// Lets go of the element but keeps polyPoints. The next press in creation mode starts a
		/// fresh list anyway, because the element is null.
		/// </summary>
		internal void Detach()
		{
			this.PointsElement = null;
			this.canvas.DragOrigin = Point.Empty;
			this.canvas.Invalidate();
			this.CurrentState = EditMode.PointCreation;
		}

		/// <summary>
		/// Writes the serialized polyPoints with UpdateAttribute and imports the element if it has
		/// no parent yet. It then commits undo records and puts the recording flag back to the
		/// value read before the update.
		/// </summary>
		private void UpdatePolygonPoints()
		{
			if (this.PointsElement == null)
			{
				return;
			}

			this.canvas.SelectElement(this.PointsElement);

			String newPointList = this.polyPoints.ToString();
			Boolean canUndo = this.doc.IsRecording();
			this.PointsElement.UpdateAttribute(StringTable.GetLiteral(2896), newPointList);

			if (this.PointsElement.ParentNode == null)
			{
				// A newly created element gets its points first and is then imported; the returned
				// element replaces the reference.
				this.PointsElement = (SVGPointsElement)(this.canvas.ImportElement(this.PointsElement));
			}

			this.canvas.HasHitElement = true;
			this.doc.CommitUndoRecords();
			this.doc.SetRecording(canUndo);

			this.oldPointList = newPointList;
		}

		/// <summary>
		/// Clears the element and the points, then the base state.
		/// </summary>
		internal override void Reset()
		{
			this.PointsElement = null;
			this.polyPoints.Clear();
			this.canvas.Invalidate();
			base.Reset();
		}

		/// <summary>
		/// Forces the next paint with an attached element to reload the points and clear the
		/// selection.
		/// </summary>
		internal override void ResetState()
		{
			this.CachedVersion = -1;
		}

		/// <summary>
		/// Ctrl+A selects every vertex and Escape clears the selection, but only while an element
		/// is attached. All other keys go to the base.
		/// </summary>
		public override Boolean ProcessDialogKey(Keys key)
		{
			if (this.PointsElement != null && this.polyPoints != null)
			{
				if (key == (Keys.A | Keys.Control))
				{
					this.selectedPoints.Clear();
					for (int i = 0; i < this.polyPoints.NumberOfItems; i++)
					{
						this.selectedPoints.Add(i);
					}
					this.canvas.Invalidate();
					return true;
				}
				else if (key == Keys.Escape)
				{
					this.selectedPoints.Clear();
					this.canvas.Invalidate();
					return true;
				}
			}
			return base.ProcessDialogKey(key);
		}
	}
}
