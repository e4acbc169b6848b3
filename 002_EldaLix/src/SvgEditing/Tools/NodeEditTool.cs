/*
 * Lets the user pick, move and reshape the selected basic shape on the canvas by dragging its
 * handles or its outline. Hovering tests the pointer against the handles cached by OnPaint and
 * against the shape outline, and sets the state to RESHAPE, MOVE or SELECT. A left drag then
 * builds a preview in primaryPath and fillPath in client coordinates. On release, ApplyHandleDrag
 * turns the final pointer position into SVG attribute updates. Path and points elements are handed
 * to a child tool, which takes over painting, keys and resets. Anchors and the view matrix are
 * refreshed on every paint, so the mouse handlers work with whatever the last paint saw.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;
using EldaLix.Forms;
using EldaLix.SVG;
using EldaLix.SVG.BasicShapes;
using EldaLix.SVG.Document;
using EldaLix.SVG.DocumentStructure;
using EldaLix.SVG.Paths;
using EldaLix.SVG.Interface.BasicShapes;
using ConnectionEditing;
using Drawing;
using UICursors;
using EventArguments;
using App.PointEditing;

namespace SvgEditing.Tools
{
	/// <summary>
	/// Node-editing tool built on top of ConnectionEditTool. Connection drags reach the base class
	/// first, and this class handles an event only when the base reports no drag mode.
	/// </summary>
	internal class NodeEditTool : ConnectionEditTool
	{
		/// <summary>
		/// Side length of the handle hit square, copied from the canvas in the constructor. Hover
		/// tests use a square of this size centred on each anchor.
		/// </summary>
		protected int HandleSize;
		/// <summary>
		/// Element whose handles are shown. It changes through SetSelectedElement and Reset, and
		/// OnPaint clears it once the element has no parent node.
		/// </summary>
		private SVGTransformableElement selectedElement;

		/// <summary>
		/// Interaction state that hover chooses: RESHAPE over a handle, MOVE over the outline,
		/// SELECT elsewhere. The drag and release code reads it.
		/// </summary>
		protected EditModes.EditMode CurrentState;

		private Matrix viewMatrix;
		/// <summary>
		/// Handle positions in element coordinates, as GetAnchors returned them at the last paint.
		/// The index layout depends on the element type and drives both hit testing and the drag
		/// maths.
		/// </summary>
		private PointF[] anchors;

		/// <summary>
		/// Client position of the press, or the handle position when hover had set a pending point.
		/// Move offsets are measured from it.
		/// </summary>
		protected PointF MouseDownPoint;
		/// <summary>
		/// Index into anchors of the handle under the pointer, or -1. Hover resets it to -1 before
		/// testing, so when hover chooses MOVE it is -1.
		/// </summary>
		private int activeHandle;

		/// <summary>
		/// Last usable ellipse X radius. It is kept between moves so that a frame whose formula
		/// gives NaN reuses the previous value. ApplyHandleDrag also stores the rect corner radius
		/// here.
		/// </summary>
		private float radiusX;

		/// <summary>
		/// Last usable ellipse Y radius, kept for the same reason as radiusX.
		/// </summary>
		private float radiusY;

		/// <summary>
		/// Editor for path or points elements. While it is set, OnPaint draws nothing of its own,
		/// and keys and state resets go to the child first.
		/// </summary>
		private NodeEditTool childTool;

		/// <summary>
		/// Set on a child tool to the NodeEditTool that created it. Reset clears this tool's own
		/// link.
		/// </summary>
		protected NodeEditTool OwnerTool;

		/// <summary>
		/// Cleared on every mouse up.
		/// </summary>
		private IPathProvider dragTarget;

		private IPathProvider snapTarget;

		private PointF snapPoint;
		private PointF snapOrigin;

		/// <summary>
		/// Starts in SELECT with no anchors and no active handle. The view matrix is a clone of the
		/// canvas view transform, so disposing it here leaves the canvas matrix alone.
		/// </summary>
		public NodeEditTool(VectorControl control)
			: base(control)
		{
			this.HandleSize = 4;
			this.CurrentState = EditModes.EditMode.SELECT;
            this.viewMatrix = new Matrix();
            this.anchors = new PointF[0];
			this.MouseDownPoint = PointF.Empty;
			this.activeHandle = -1;
			this.snapPoint = PointF.Empty;
			this.snapOrigin = PointF.Empty;
			this.viewMatrix = canvas.GetViewTransform().Clone();
			this.HandleSize = canvas.HandleSize;
		}

		/// <summary>
		/// Releases the view matrix and the base class, then disposes the child tool if there is
		/// one.
		/// </summary>
		public override void Dispose()
		{
			this.viewMatrix.Dispose();
			this.viewMatrix = null;

			base.Dispose();

			if (this.childTool != null)
			{
				this.childTool.Dispose();
			}
		}

		internal override bool IsSnapEnabled()
		{
			// Points snap to the guides and the grid in every state except COPY and SELECT, so
			// handle drags land on the grid.
			return this.CurrentState != EditModes.EditMode.COPY && this.CurrentState != EditModes.EditMode.SELECT;
		}

		/// <summary>
		/// Stores the state and picks the cursor: separate cursors for RESHAPE and MOVE, and the
		/// canvas's current cursor for every other state.
		/// </summary>
		protected virtual void SetState(EditModes.EditMode mode)
		{
            this.CurrentState = mode;
			switch (this.CurrentState)
			{
				case EditModes.EditMode.RESHAPE:
				{
					this.canvas.Cursor = CursorCatalog.CustomCursor27;
					break;
				}
				case EditModes.EditMode.MOVE:
				{
					this.canvas.Cursor = CursorCatalog.CustomCursor37;
					break;
				}
				default:
				{
					this.canvas.Cursor = canvas.GetCurrentCursor();
					break;
				}
			}
		}

		/// <summary>
		/// Returns false here; overrides may return true.
		/// </summary>
		internal virtual bool CanDragHandles()
		{
			return false;
		}

		/// <summary>
		/// Makes an element the one being edited and picks the matching child tool. Passing the
		/// element that is already selected does nothing, so the current child tool and state are
		/// kept. A new element always resets the state to SELECT.
		/// </summary>
		internal void SetSelectedElement(SVGTransformableElement element)
		{
			if (this.selectedElement != element)
			{
				this.selectedElement = element;
                this.CurrentState = EditModes.EditMode.SELECT;

				if (this.selectedElement != null)
				{
					// The document selection is rewritten only when it is not already exactly this
					// one element; a selection that already matches is left untouched.
					if ((this.canvas.GetDocument().GetSelection().Count != 1) || !this.canvas.GetDocument().GetSelection().Contains(this.selectedElement))
					{
						this.canvas.GetDocument().SetSelection(this.selectedElement);
					}
				}
				else
				{
					// Clearing the element clears the document selection as well.
					this.canvas.GetDocument().SetSelectionFromCollection(null);
				}

				if (this.selectedElement is SVGPathElement)
				{
					if (this.childTool != null)
					{
						// An existing PathEditTool for this same element is kept and the method
						// returns. Any other child is disposed before the new one is created.
						if (this.childTool is PathEditing.PathEditTool && (this.childTool as PathEditing.PathEditTool).EditedElement == element)
						{
							return;
						}
						this.childTool.Dispose();
					}

					this.childTool = new PathEditing.PathEditTool(this.canvas, this.selectedElement as SVGPathElement);
					this.childTool.OwnerTool = this;
				}
				else if (this.selectedElement is SVGPointsElement)
				{
					if (this.childTool != null)
					{
						// Same reuse rule for a PointsEditTool already editing this element.
						if (this.childTool is PointsEditTool && (this.childTool as PointsEditTool).PointsElement == element)
						{
							return;
						}
						this.childTool.Dispose();
					}

					this.childTool = new PointsEditTool(this.canvas, this.selectedElement as SVGPointsElement);
					this.childTool.OwnerTool = this;
				}
				else
				{
					if (this.childTool != null)
					{
						this.childTool.Dispose();
					}
					// Other element types need no child tool. Invalidating repaints the canvas so
					// this tool's own handles appear.
					this.childTool = null;
					this.canvas.Invalidate();
				}
			}
		}

		/// <summary>
		/// Starts a drag. The base connection tool sees the press first. If the base began a drag
		/// mode, or a child tool is active in a state other than SELECT or MOVE, this tool does
		/// nothing more. Any exception is caught and ignored, so the press then has no effect.
		/// </summary>
		protected override void OnMouseDown(object sender, MouseEventArgs e)
		{
			try
			{
				if (!this.CheckCursorTarget())
				{
					return;
				}

				base.OnMouseDown(sender, e);

				if (this.dragMode != DragMode.None)
				{
					return;
				}

				// While a child tool is editing in another state, the press is left to that child.
				if (this.childTool != null && this.CurrentState != EditModes.EditMode.SELECT && this.CurrentState != EditModes.EditMode.MOVE)
				{
					return;
				}

                // Only a left press sets the isDragging flag that OnMouseMove and OnMouseUp check.
                if (e.Button == MouseButtons.Left)
                {
                    this.isDragging = true;
                }

				this.MouseDownPoint = new PointF(e.X, e.Y);
                // When hover had locked onto a handle, the press is taken at that handle's exact
                // position rather than the raw pointer. A reshape therefore starts from the
                // anchor. PendingPoint holds a view point, so it is converted to client
                // coordinates.
                if (this.canvas.PendingPoint.HasValue)
                {
                    this.MouseDownPoint = this.canvas.PointViewToClient(this.canvas.PendingPoint.Value);
                }

				// Clears any preview outline left from before.
				this.primaryPath.Reset();
			}
			catch
			{
			}
		}

		/// <summary>
		/// With no button down, it hit-tests and sets the state. With the left button held during a
		/// drag, it redraws the preview for the current state. Preview paths are in client
		/// coordinates. Each branch invalidates the old path before resetting it and invalidates
		/// the new path after building it, so the previous frame is erased.
		/// </summary>
		protected override void OnMouseMove(object sender, MouseEventArgs e)
		{
			try
			{
				if (!this.CheckCursorTarget())
				{
					return;
				}

				// While a child tool edits in another state, moves are left to that child.
				if (this.childTool != null && this.CurrentState != EditModes.EditMode.SELECT && this.CurrentState != EditModes.EditMode.MOVE)
				{
					return;
				}

				// Pointer in element coordinates, the same space as anchors, for the handle test.
				PointF _LocationPreview = this.ToDocumentPoint(new PointF(e.X, e.Y));

				if (e.Button == MouseButtons.None)
				{
					// Hover: the base class checks connection handles first. If it enters a drag
					// mode, this tool leaves its state as it is.
					base.OnMouseMove(sender, e);

                    // The pending point is cleared on each hover and set again only when a handle
                    // is hit.
                    this.canvas.PendingPoint = null;

                    if (this.dragMode != DragMode.None)
					{
						return;
					}
					if (this.selectedElement != null)
					{

						this.activeHandle = -1;

						int _Radiush = (this.HandleSize/2);
						// Handles are tested from last to first, so where two overlap the later
						// one wins. Example: with HandleSize 4, _Radiush is 2 and the square runs
						// from anchor minus 2 to anchor plus 2 on each axis.
						for (int i = this.anchors.Length - 1; i >= 0; i--)
						{
							PointF _Point = this.anchors[i];

							RectangleF rect = new RectangleF(_Point.X - _Radiush, _Point.Y - _Radiush, this.HandleSize, this.HandleSize);

							if (rect.Contains(_LocationPreview))
							{
								this.activeHandle = i;
								PointF[] _Point2 = new PointF[] { _Point };
								// The hit anchor is mapped to user space and stored as the canvas
								// pending point. OnMouseDown then uses it as the press position.
								this.selectedElement.GetMatrixToUserSpace().TransformPoints(_Point2);
                                this.canvas.PendingPoint = _Point2[0];
                                this.SetState(EditModes.EditMode.RESHAPE);
                                return;
							}
						}

                        // The outline test runs in client coordinates. The element path is cloned
                        // so the element's own GPath is not transformed. The clone is moved into
                        // client space and tested with a pen of HighlightWidth, so the pointer
                        // only has to be near the stroke.
                        using (GraphicsPath _GPath = (this.selectedElement as IPathProvider).GPath.Clone() as GraphicsPath)
                        {
                            using (Pen _pen = new Pen(Color.Black, VectorControl.HighlightWidth))
                            {
                                _GPath.Transform(viewMatrix);
                                _LocationPreview = new PointF(e.X, e.Y);

                                if (_GPath.IsOutlineVisible(_LocationPreview, _pen))
                                {
                                    this.SetState(EditModes.EditMode.MOVE);
                                    return;
                                }
                            }
                        }
                        // Neither a handle nor the outline is under the pointer.
                        this.SetState(EditModes.EditMode.SELECT);
					}
					else
					{
                        this.SetState(EditModes.EditMode.SELECT);
                    }
				}
				else if (e.Button == MouseButtons.Left && this.isDragging)
				{
					// Half the canvas handle size, used as the half-width of each preview handle
					// square.
					int _PointSize = this.canvas.HandleSize / 2;

					// An element protected against node editing gets no drag preview; the same
					// check in OnMouseUp keeps it unchanged.
					var eProtect1 = this.canvas.GetProtectType(this.selectedElement);
					if ((eProtect1 & ProtectType.NodeEdit) == ProtectType.NodeEdit)
					{
						return;
					}

					// A connection drag started by the base class keeps going through the base
					// handler.
					if (this.dragMode != DragMode.None)
					{
						base.OnMouseMove(sender, e);
					}
					else if (this.CurrentState == EditModes.EditMode.RESHAPE)
					{
						// Circle preview. Handle 0 moves the circle and keeps the radius taken
						// from anchor 1. Handle 1 keeps the centre and sets the radius to the
						// distance from the centre to the pointer.
						if (this.selectedElement is SVGCircleElement)
						{
							// The old preview area is invalidated before the reset so the previous
							// frame is erased.
							this.InvalidatePath(this.primaryPath);
							this.primaryPath.Reset();
							this.InvalidatePath(this.fillPath);
							this.fillPath.Reset();

							PointF _LocationMove = this.ToDocumentPoint(new PointF(e.X, e.Y));
							
							// C is the centre of the preview anchors, which handle 0 moves with
							// the pointer.
							PointF C = this.anchors[0];
							float _Radius = 0;
							switch (this.activeHandle)
							{
								case 0:
								{
									// The radius is the horizontal offset of anchor 1 from the
									// centre, so the moved circle keeps its size.
									_Radius = (float)Math.Abs(this.anchors[1].X - this.anchors[0].X);
									this.primaryPath.AddEllipse(_LocationMove.X - _Radius, _LocationMove.Y - _Radius, _Radius * 2, _Radius * 2);
									this.primaryPath.AddLine(_LocationMove, new PointF(_LocationMove.X + _Radius, _LocationMove.Y));

									this.primaryPath.Transform(viewMatrix);
                                    // The 5 pixel dot is added after the view transform, so it
                                    // stays 5 pixels at any zoom and marks the pointer.
                                    this.primaryPath.AddEllipse(e.X - 2.5f, e.Y - 2.5f, 5f, 5f);
                                    C = _LocationMove;
                                    break;
								}
								case 1:
								{
									// Example: centre (10,10) and pointer (13,14) give a radius of
									// sqrt(9+16) = 5.
									_Radius = (float)Math.Sqrt(Math.Pow((_LocationMove.X - anchors[0].X), 2) + Math.Pow((_LocationMove.Y - anchors[0].Y), 2));
									this.primaryPath.AddEllipse(this.anchors[0].X - _Radius, this.anchors[0].Y - _Radius, _Radius * 2, _Radius * 2);
									this.primaryPath.AddLine(this.anchors[0], _LocationMove);

									this.primaryPath.Transform(viewMatrix);
                                    this.primaryPath.AddEllipse(e.X - 2.5f, e.Y - 2.5f, 5f, 5f);
                                    break;

								}
							}

							// Preview handles at the centre, right and top of the new circle are
							// moved to client space and drawn as squares into fillPath. Two
							// separate figures add the centre-to-right and centre-to-top guide
							// lines.
							PointF[] _Anchors = new PointF[] { C, new PointF(C.X + _Radius, C.Y), new PointF(C.X, C.Y - _Radius) };
							this.viewMatrix.TransformPoints(_Anchors);
							for (int i = 0; i < _Anchors.Length; i++)
							{
                                this.fillPath.AddRectangle(new RectangleF(_Anchors[i].X - _PointSize, _Anchors[i].Y - _PointSize, 2 * _PointSize, 2 * _PointSize));
                            }

                            this.primaryPath.StartFigure();
                            this.primaryPath.AddLine(_Anchors[0], _Anchors[1]);
                            this.primaryPath.StartFigure();
                            this.primaryPath.AddLine(_Anchors[0], _Anchors[2]);

                            this.InvalidatePath(this.primaryPath);
                            this.InvalidatePath(this.fillPath);
						}

						else if (this.selectedElement is SVGEllipseElement)
						{
							// Ellipse preview, using the same invalidate-then-reset order as the
							// circle.
							this.InvalidatePath(this.primaryPath);
							this.primaryPath.Reset();
							this.InvalidatePath(this.fillPath);
							this.fillPath.Reset();

							PointF _LocationMove = this.ToDocumentPoint(new PointF(e.X, e.Y));

							PointF C = this.anchors[0];
							float _RadiusX = 0;
							float _RadiusY = 0;
							switch (this.activeHandle)
							{
                                case 0:
								{
									// Handle 0 moves the ellipse. The radii come from the X offset
									// of anchor 2 and the Y offset of anchor 1, so the size is
									// kept.
									this.radiusX = Math.Abs(this.anchors[2].X - this.anchors[0].X);
									this.radiusY = Math.Abs(this.anchors[1].Y - this.anchors[0].Y);

									this.primaryPath.AddEllipse(_LocationMove.X - radiusX, _LocationMove.Y - radiusY, radiusX * 2, radiusY * 2);
									this.primaryPath.AddLine(_LocationMove, new PointF(_LocationMove.X + radiusX, _LocationMove.Y));

									this.primaryPath.StartFigure();
									this.primaryPath.AddLine(_LocationMove, new PointF(_LocationMove.X , _LocationMove.Y - this.radiusY));

									this.primaryPath.Transform(viewMatrix);

                                    // Handle 0 moves the ellipse, so the preview handles follow
                                    // the pointer, as in the circle case.
                                    C = _LocationMove;
                                    break;
								}
                                case 1:
								{
									this.radiusX = Math.Abs(this.anchors[2].X - this.anchors[0].X);

									// Handle 1 keeps radiusX and solves x²/rx² + y²/ry² = 1 for ry
									// at the pointer, with Ko rounded to two decimals. Example:
									// centre (0,0), rx 10, pointer (6,4): Ko = 1 - 36/100 = 0.64,
									// and ry = sqrt(16/0.64) = 5.
									float _Ko = (float)Math.Round(1 - (float)Math.Pow(_LocationMove.X - this.anchors[0].X, 2) / (float)Math.Pow(radiusX, 2), 2);
									// A Ko of zero, with the pointer level with x = ±rx, would
									// divide by zero, so no ellipse is drawn for this frame.
									if (_Ko != 0)
									{
										_RadiusY = (float)Math.Round(Math.Sqrt(Math.Pow(_LocationMove.Y - this.anchors[0].Y, 2) / _Ko), 2);
										// A pointer beyond the X radius makes Ko negative and the
										// square root NaN. The last usable radiusY is then kept.
										if (!float.IsNaN(_RadiusY))
										{
											this.radiusY = _RadiusY;
										}

                                        // A zero radius draws no ellipse, only the guide line to
                                        // the pointer.
                                        if (this.radiusY != 0)
                                        {
                                            this.primaryPath.AddEllipse(this.anchors[0].X - radiusX, this.anchors[0].Y - radiusY, radiusX * 2, radiusY * 2);
                                        }
									}
									this.primaryPath.AddLine(this.anchors[0], _LocationMove);

									this.primaryPath.Transform(viewMatrix);
									break;
								}
                                case 2:
								{
									this.radiusY = Math.Abs(this.anchors[1].Y - this.anchors[0].Y);

									// Handle 2 mirrors handle 1 with the axes swapped: radiusY is
									// kept and radiusX is solved at the pointer.
									float _Ko = (float)Math.Round(1 - (float)Math.Pow(_LocationMove.Y - this.anchors[0].Y, 2) / (float)Math.Pow(radiusY, 2), 2);
									if (_Ko != 0)
									{
										_RadiusX = (float)Math.Round(Math.Sqrt(Math.Pow(_LocationMove.X - this.anchors[0].X, 2) / _Ko), 2);
										if (!float.IsNaN(_RadiusX))
										{
											this.radiusX = _RadiusX;
										}

										if (this.radiusX != 0)
										{
                                            this.primaryPath.AddEllipse(anchors[0].X - radiusX, anchors[0].Y - radiusY, radiusX * 2, radiusY * 2);
                                        }
									}
									this.primaryPath.AddLine(this.anchors[0], _LocationMove);

									this.primaryPath.Transform(viewMatrix);
									break;
								}
							}

							// Preview handles built from the centre C and the current radii, in
							// client space, plus the two guide lines.
							PointF[] _Anchors = new PointF[] { C, new PointF(C.X + radiusX, C.Y), new PointF(C.X, C.Y - radiusY) };
							viewMatrix.TransformPoints(_Anchors);
							for (int i = 0; i < _Anchors.Length; i++)
							{
                                this.fillPath.AddRectangle(new RectangleF(_Anchors[i].X - _PointSize, _Anchors[i].Y - _PointSize, 2 * _PointSize, 2 * _PointSize));
                            }
							this.primaryPath.StartFigure();
							this.primaryPath.AddLine(_Anchors[0], _Anchors[1]);
							this.primaryPath.StartFigure();
							this.primaryPath.AddLine(_Anchors[0], _Anchors[2]);

							this.InvalidatePath(this.primaryPath);
							this.InvalidatePath(this.fillPath);
						}
						else if (this.selectedElement is SVGLineElement)
						{
							this.InvalidatePath(this.primaryPath);
							this.primaryPath.Reset();
							this.InvalidatePath(this.fillPath);
							this.fillPath.Reset();

							PointF _LocationMove = this.ToDocumentPoint(new PointF(e.X, e.Y));

							// Line preview. The endpoint not being dragged stays fixed. Handle 0
							// drags the first end, so the line runs from the pointer to
							// anchors[1]; otherwise it runs to anchors[0].
							PointF _P = this.anchors[0];
							if (this.activeHandle == 0)
							{
								_P = this.anchors[1];
							}

							this.primaryPath.AddLine(_LocationMove, _P);
							this.primaryPath.Transform(viewMatrix);
                            // The handle square is drawn directly at the client pointer.
                            this.fillPath.AddRectangle(new RectangleF(e.X - _PointSize, e.Y - _PointSize, 2 * _PointSize, 2 * _PointSize));

							this.InvalidatePath(this.primaryPath);
							this.InvalidatePath(this.fillPath);
						}

						else if (this.selectedElement is RoundedRectEditor)
						{
							this.InvalidatePath(this.primaryPath);
							this.primaryPath.Reset();
							this.InvalidatePath(this.fillPath);
							this.fillPath.Reset();

							PointF _LocationMove = this.ToDocumentPoint(new PointF(e.X, e.Y));

							float _X = 0;
							float _Y = 0;
							float _X2 = 0;
							float _Y2 = 0;
							float _RoundWidth = 0;
							float _RoundHeight = 0;

							// Only rect elements carry corner radii; for any other
							// RoundedRectEditor both stay zero. Anchor 4 sits rx left of the
							// top-right corner and anchor 5 sits ry below it, so their offsets
							// give rx and ry.
							if (this.selectedElement is SVGRectElement)
							{
								_RoundWidth = this.anchors[1].X - this.anchors[4].X;
								_RoundHeight = this.anchors[5].Y - this.anchors[0].Y;
							}
							RectangleF rect = RectangleF.Empty;
							// Anchors run top-left 0, top-right 1, bottom-right 2, bottom-left 3,
							// as in the preview anchors below. Each corner handle keeps the
							// opposite corner fixed and normalises with Min and Max. Dragging past
							// that corner therefore flips the rectangle instead of giving a
							// negative size. Example: fixed corner (100,50) and pointer (120,20)
							// give x 100, y 20, width 20, height 30.
							switch (this.activeHandle)
							{
								case 0:
								{
									_X = Math.Min(this.anchors[2].X, _LocationMove.X);
									_Y = Math.Min(this.anchors[2].Y, _LocationMove.Y);
									_Y2 = Math.Max(this.anchors[2].Y, _LocationMove.Y);
									_X2 = Math.Max(this.anchors[2].X, _LocationMove.X);
									rect = new RectangleF(_X, _Y, _X2 - _X, _Y2 - _Y);

									// With either radius nonzero, a zero radius takes the other's
									// value. Each radius is then clamped to half its side so the
									// arcs never overlap. Example: rx 30 on a 40 wide rectangle
									// becomes 20.
									if (_RoundWidth != 0 || _RoundHeight != 0)
									{
										if (_RoundWidth == 0)
										{
											_RoundWidth = _RoundHeight;
										}
										else if (_RoundHeight == 0)
										{
											_RoundHeight = _RoundWidth;
										}

										_RoundWidth = Math.Min(rect.Width / 2, _RoundWidth);
										_RoundHeight = Math.Min(rect.Height / 2, _RoundHeight);

										// The outline is drawn clockwise from the top edge. Each
										// side is a line ending where the next quarter arc begins,
										// with arcs starting at 270, 0, 90 and 180 degrees for the
										// top-right, bottom-right, bottom-left and top-left
										// corners.
										float x0 = rect.X + rect.Width - _RoundWidth;
										this.primaryPath.AddLine(rect.X + _RoundWidth, rect.Y, x0, rect.Y);
										this.primaryPath.AddArc(x0 - _RoundWidth, rect.Y, _RoundWidth * 2, _RoundHeight * 2, 270, 90);

										float x1 = rect.X + rect.Width;
										float y0 = rect.Y + rect.Height - _RoundHeight;
										this.primaryPath.AddLine(x1, rect.Y + _RoundHeight, x1, y0);
										this.primaryPath.AddArc(x1 - _RoundWidth * 2, y0 -_RoundHeight, _RoundWidth * 2, _RoundHeight * 2, 0, 90);

										this.primaryPath.AddLine(x1 - _RoundWidth, rect.Y + rect.Height, rect.X + _RoundWidth, rect.Y + rect.Height);
										this.primaryPath.AddArc(rect.X , y0 - _RoundHeight, _RoundWidth * 2, _RoundHeight * 2, 90, 90);

										this.primaryPath.AddLine(rect.X, y0, rect.X, rect.Y + _RoundHeight);
										this.primaryPath.AddArc(rect.X, rect.Y, _RoundWidth * 2, _RoundHeight * 2, 180, 90);

										this.primaryPath.CloseFigure();
									}
									else
									{
										this.primaryPath.AddRectangle(rect);
									}

									this.primaryPath.Transform(viewMatrix);

									break;
								}
								case 1:
								{
									// Handle 1 keeps the bottom-left corner fixed, taking X from
									// anchor 0 and Y from anchor 2.
									_X = Math.Min(this.anchors[0].X, _LocationMove.X);
									_Y = Math.Min(this.anchors[2].Y, _LocationMove.Y);
									_Y2 = Math.Max(this.anchors[2].Y, _LocationMove.Y);
									_X2 = Math.Max(this.anchors[0].X, _LocationMove.X);
									rect = new RectangleF(_X, _Y, _X2 - _X, _Y2 - _Y);

									// In this case rounded corners are drawn only when both radii
									// are nonzero; otherwise a plain rectangle is added.
									if (_RoundWidth != 0 && _RoundHeight != 0)
									{
										if (_RoundWidth == 0)
										{
											_RoundWidth = _RoundHeight;
										}
										else if (_RoundHeight == 0)
										{
											_RoundHeight = _RoundWidth;
										}

										_RoundWidth = Math.Min(rect.Width / 2, _RoundWidth);
										_RoundHeight = Math.Min(rect.Height / 2, _RoundHeight);

										float x0 = rect.X + rect.Width - _RoundWidth;
										this.primaryPath.AddLine(rect.X + _RoundWidth, rect.Y, x0, rect.Y);
										this.primaryPath.AddArc(x0 - _RoundWidth, rect.Y, _RoundWidth * 2, _RoundHeight * 2, 270, 90);

										float x1 = rect.X + rect.Width;
										float y0 = rect.Y + rect.Height - _RoundHeight;
										this.primaryPath.AddLine(x1, rect.Y + _RoundHeight, x1, y0);
										this.primaryPath.AddArc(x1 - _RoundWidth * 2, y0 - _RoundHeight, _RoundWidth * 2, _RoundHeight * 2, 0, 90);

										this.primaryPath.AddLine(x1 - _RoundWidth, rect.Y + rect.Height, rect.X + _RoundWidth, rect.Y + rect.Height);
										this.primaryPath.AddArc(rect.X, y0 - _RoundHeight, _RoundWidth * 2, _RoundHeight * 2, 90, 90);

										this.primaryPath.AddLine(rect.X, y0, rect.X, rect.Y + _RoundHeight);
										this.primaryPath.AddArc(rect.X, rect.Y, _RoundWidth * 2, _RoundHeight * 2, 180, 90);
										this.primaryPath.CloseFigure();
									}
									else
									{
										this.primaryPath.AddRectangle(rect);
									}

									this.primaryPath.Transform(viewMatrix);

									break;
								}
								case 2:
								{
									// Handle 2 keeps the top-left corner, anchor 0, fixed.
									_X = Math.Min(this.anchors[0].X, _LocationMove.X);
									_Y = Math.Min(this.anchors[0].Y, _LocationMove.Y);
									_Y2 = Math.Max(this.anchors[0].Y, _LocationMove.Y);
									_X2 = Math.Max(this.anchors[0].X, _LocationMove.X);
									rect = new RectangleF(_X, _Y, _X2 - _X, _Y2 - _Y);

									if (_RoundWidth != 0 && _RoundHeight != 0)
									{
										if (_RoundWidth == 0)
										{
											_RoundWidth = _RoundHeight;
										}
										else if (_RoundHeight == 0)
										{
											_RoundHeight = _RoundWidth;
										}

										_RoundWidth = Math.Min(rect.Width / 2, _RoundWidth);
										_RoundHeight = Math.Min(rect.Height / 2, _RoundHeight);

										float x0 = rect.X + rect.Width - _RoundWidth;
										this.primaryPath.AddLine(rect.X + _RoundWidth, rect.Y, x0, rect.Y);
										this.primaryPath.AddArc(x0 - _RoundWidth, rect.Y, _RoundWidth * 2, _RoundHeight * 2, 270, 90);

										float x1 = rect.X + rect.Width;
										float y0 = rect.Y + rect.Height - _RoundHeight;
										this.primaryPath.AddLine(x1, rect.Y + _RoundHeight, x1, y0);
										this.primaryPath.AddArc(x1 - _RoundWidth * 2, y0 - _RoundHeight, _RoundWidth * 2, _RoundHeight * 2, 0, 90);

										this.primaryPath.AddLine(x1 - _RoundWidth, rect.Y + rect.Height, rect.X + _RoundWidth, rect.Y + rect.Height);
										this.primaryPath.AddArc(rect.X, y0 - _RoundHeight, _RoundWidth * 2, _RoundHeight * 2, 90, 90);

										this.primaryPath.AddLine(rect.X, y0, rect.X, rect.Y + _RoundHeight);
										this.primaryPath.AddArc(rect.X, rect.Y, _RoundWidth * 2, _RoundHeight * 2, 180, 90);
										this.primaryPath.CloseFigure();
									}
									else
									{
										this.primaryPath.AddRectangle(rect);
									}

									this.primaryPath.Transform(viewMatrix);

									break;
								}
								case 3:
								{
									// Handle 3 keeps the top-right corner fixed, taking X from
									// anchor 2 and Y from anchor 0.
									_X = Math.Min(this.anchors[2].X, _LocationMove.X);
									_Y = Math.Min(this.anchors[0].Y, _LocationMove.Y);
									_Y2 = Math.Max(this.anchors[0].Y, _LocationMove.Y);
									_X2 = Math.Max(this.anchors[2].X, _LocationMove.X);
									rect = new RectangleF(_X, _Y, _X2 - _X, _Y2 - _Y);

									if (_RoundWidth != 0 && _RoundHeight != 0)
									{
										if (_RoundWidth == 0)
										{
											_RoundWidth = _RoundHeight;
										}
										else if (_RoundHeight == 0)
										{
											_RoundHeight = _RoundWidth;
										}

										_RoundWidth = Math.Min(rect.Width / 2, _RoundWidth);
										_RoundHeight = Math.Min(rect.Height / 2, _RoundHeight);

										float x0 = rect.X + rect.Width - _RoundWidth;
										this.primaryPath.AddLine(rect.X + _RoundWidth, rect.Y, x0, rect.Y);
										this.primaryPath.AddArc(x0 - _RoundWidth, rect.Y, _RoundWidth * 2, _RoundHeight * 2, 270, 90);

										float x1 = rect.X + rect.Width;
										float y0 = rect.Y + rect.Height - _RoundHeight;
										this.primaryPath.AddLine(x1, rect.Y + _RoundHeight, x1, y0);
										this.primaryPath.AddArc(x1 - _RoundWidth * 2, y0 - _RoundHeight, _RoundWidth * 2, _RoundHeight * 2, 0, 90);

										this.primaryPath.AddLine(x1 - _RoundWidth, rect.Y + rect.Height, rect.X + _RoundWidth, rect.Y + rect.Height);
										this.primaryPath.AddArc(rect.X, y0 - _RoundHeight, _RoundWidth * 2, _RoundHeight * 2, 90, 90);

										this.primaryPath.AddLine(rect.X, y0, rect.X, rect.Y + _RoundHeight);
										this.primaryPath.AddArc(rect.X, rect.Y, _RoundWidth * 2, _RoundHeight * 2, 180, 90);
										this.primaryPath.CloseFigure();
									}
									else
									{
										this.primaryPath.AddRectangle(rect);
									}

									this.primaryPath.Transform(viewMatrix);

									break;
								}
								case 4:
								case 5:
								{
									// Radius handles keep the rectangle and set both radii equal.
									// Handle 4 uses how far the pointer is left of the right edge;
									// handle 5 uses how far it is below the top. Both clamp at
									// zero and truncate to whole units. Example: right edge 100
									// and pointer X 88.7 give 11.
									rect = new RectangleF(this.anchors[0].X, this.anchors[0].Y, this.anchors[1].X - this.anchors[0].X, this.anchors[2].Y - this.anchors[1].Y);

									if (this.activeHandle == 4)
									{
										_RoundHeight = _RoundWidth = (int)Math.Max(0, this.anchors[1].X - _LocationMove.X);
									}
									if (this.activeHandle == 5)
									{
										_RoundHeight = _RoundWidth = (int)Math.Max(0, _LocationMove.Y - this.anchors[1].Y);
									}

									if (_RoundWidth != 0 && _RoundHeight != 0)
									{
										if (_RoundWidth == 0)
										{
											_RoundWidth = _RoundHeight;
										}
										else if (_RoundHeight == 0)
										{
											_RoundHeight = _RoundWidth;
										}

										_RoundWidth = Math.Min(rect.Width / 2, _RoundWidth);
										_RoundHeight = Math.Min(rect.Height / 2, _RoundHeight);

										float x0 = rect.X + rect.Width - _RoundWidth;
										this.primaryPath.AddLine(rect.X + _RoundWidth, rect.Y, x0, rect.Y);
										this.primaryPath.AddArc(x0 - _RoundWidth, rect.Y, _RoundWidth * 2, _RoundHeight * 2, 270, 90);

										float x1 = rect.X + rect.Width;
										float y0 = rect.Y + rect.Height - _RoundHeight;
										this.primaryPath.AddLine(x1, rect.Y + _RoundHeight, x1, y0);
										this.primaryPath.AddArc(x1 - _RoundWidth * 2, y0 - _RoundHeight, _RoundWidth * 2, _RoundHeight * 2, 0, 90);

										this.primaryPath.AddLine(x1 - _RoundWidth, rect.Y + rect.Height, rect.X + _RoundWidth, rect.Y + rect.Height);
										this.primaryPath.AddArc(rect.X, y0 - _RoundHeight, _RoundWidth * 2, _RoundHeight * 2, 90, 90);

										this.primaryPath.AddLine(rect.X, y0, rect.X, rect.Y + _RoundHeight);
										this.primaryPath.AddArc(rect.X, rect.Y, _RoundWidth * 2, _RoundHeight * 2, 180, 90);
										this.primaryPath.CloseFigure();
									}
									else
									{
										this.primaryPath.AddRectangle(rect);
									}

									this.primaryPath.Transform(viewMatrix);

									break;
								}
							}
							this.InvalidatePath(this.primaryPath);

							// Preview handles for the new rectangle: the four corners plus the two
							// radius handles, in client space. An empty rect adds none.
							if (!rect.IsEmpty)
							{
								PointF[] _Anchors = new PointF[] { 
									rect.Location,
									new PointF(rect.Right, rect.Y),
									new PointF(rect.Right, rect.Bottom),
									new PointF(rect.Left, rect.Bottom),
									new PointF(rect.Right - _RoundWidth, rect.Top),
									new PointF(rect.Right, rect.Top + _RoundHeight)
								};
								viewMatrix.TransformPoints(_Anchors);
								for (int i = 0; i < _Anchors.Length; i++)
								{
                                    this.fillPath.AddRectangle(new RectangleF(_Anchors[i].X - _PointSize, _Anchors[i].Y - _PointSize, 2 * _PointSize, 2 * _PointSize));
                                }
							}

							this.InvalidatePath(this.fillPath);
						}
					}
					else if (this.CurrentState == EditModes.EditMode.MOVE)
					{
						// Connect elements get no move preview from this tool.
						if (!(this.selectedElement is ISVGConnectElement))
						{
							this.SyncColors();

							this.InvalidatePath(this.primaryPath);
							this.InvalidatePath(this.fillPath);
							this.fillPath.Reset();
							this.primaryPath.Reset();

							// The preview starts from a copy of the element's path in element
							// coordinates.
							this.primaryPath = (this.selectedElement as IPathProvider).GPath.Clone() as GraphicsPath;

							PointF _LocationStart = this.ToDocumentPoint(this.MouseDownPoint);
							PointF _LocationMove = this.ToDocumentPoint(new PointF(e.X, e.Y));

							PointF[] _Anchors = (PointF[])this.anchors.Clone();
							using (Matrix translateMatrix = new Matrix())
							{
								// The path and the handles shift by the document-space distance
								// from press to pointer, then move to client space. Example: a
								// press at (5,5) and a pointer at (8,9) shift everything by (3,4).
								translateMatrix.Translate(_LocationMove.X - _LocationStart.X, _LocationMove.Y - _LocationStart.Y);
								this.primaryPath.Transform(translateMatrix);

								if (_Anchors.Length > 0)
								{
									translateMatrix.TransformPoints(_Anchors);
								}
							}
							this.primaryPath.Transform(viewMatrix);
							if (_Anchors.Length > 0)
							{
								viewMatrix.TransformPoints(_Anchors);
							}
							for (int i = 0; i < _Anchors.Length; i++)
							{
								this.fillPath.AddRectangle(new RectangleF(_Anchors[i].X - _PointSize, _Anchors[i].Y - _PointSize, 2 * _PointSize, 2 * _PointSize));
							}
							
							this.InvalidatePath(this.primaryPath);
							this.InvalidatePath(this.fillPath);
						}
					}
					else if (this.CurrentState == EditModes.EditMode.SELECT)
					{
						// Rubber-band rectangle in client coordinates between the press and the
						// pointer. It is normalised so dragging up or left still gives a positive
						// size. It is only a preview; OnMouseUp selects only on a click.
						this.InvalidatePath(this.primaryPath);

						this.primaryPath.Reset();
						float _X = (float)Math.Min(this.MouseDownPoint.X, e.X);
						float _Y2 = (float)Math.Max(this.MouseDownPoint.Y, e.Y);
						float _Y = (float)Math.Min(this.MouseDownPoint.Y, e.Y);
						float _X2 = (float)Math.Max(this.MouseDownPoint.X, e.X);
						this.primaryPath.AddRectangle(new RectangleF(_X, _Y, _X2 - _X, _Y2 - _Y));

						this.InvalidatePath(this.primaryPath);
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Ends a drag. A click in SELECT picks an element, and a finished RESHAPE or MOVE is
		/// written to the element by ApplyHandleDrag. The drag flag, all preview paths and the drag
		/// target are then cleared. SyncColors and the base handler run after the try block, so an
		/// exception inside it does not skip them.
		/// </summary>
		protected override void OnMouseUp(object sender, MouseEventArgs e)
		{
            try
            {
                if (!this.CheckCursorTarget())
                {
                    return;
                }
                if (e.Button == MouseButtons.Left && this.isDragging)
                {		
                    var eProtect1 = this.canvas.GetProtectType(this.selectedElement);
                    if ((eProtect1 & ProtectType.NodeEdit) == ProtectType.NodeEdit)
                    {
                        return;
                    }

                    if (this.dragMode != DragMode.None)
                    {
                        // A connection drag started by the base class receives the release through
                        // the base move handler.
                        base.OnMouseMove(sender, e);
                    }
                    else if (this.CurrentState == EditModes.EditMode.SELECT)
                    {
                        this.InvalidatePath(this.primaryPath);
                        // A release within 1 pixel of the press on both axes counts as a click and
                        // selects what is under the pointer. A larger drag only erases the rubber
                        // band.
                        if (Math.Abs(this.MouseDownPoint.X - e.X) <= 1 && Math.Abs(this.MouseDownPoint.Y - e.Y) <= 1)
                        {
                            this.SelectAt(new PointF(e.X, e.Y));
                        }
                    }
                    else if (this.CurrentState != EditModes.EditMode.COPY && !(this.selectedElement is ISVGConnectElement))
                    {
                        // Every other state except COPY commits the drag, except on connect
                        // elements.
                        this.InvalidatePath(this.primaryPath);
                        this.primaryPath.Reset();
                        if (this.selectedElement != null)
                        {
                            this.ApplyHandleDrag(new PointF(e.X, e.Y));
                        }
                    }
                }
                this.isDragging = false;
                this.primaryPath.Reset();
                this.dragTarget = null;
                this.fillPath.Reset();
                this.secondaryPath.Reset();
                // Makes the canvas content visible again.
                this.canvas.SetContentVisible(true);
            }
            catch
            {
            }
            this.SyncColors();
            base.OnMouseUp(sender, e);
        }

		/// <summary>
		/// Draws the preview paths and the selected element's handles. When a connection is
		/// selected the base class paints instead, and when a child tool exists this tool draws
		/// nothing. On the way it refreshes anchors and viewMatrix, which the mouse handlers rely
		/// on for hit tests and drag maths.
		/// </summary>
		protected override void OnPaint(object sender, PaintEventArgs e)
		{
			try
			{
				if (this.IsConnectionSelected())
				{
					base.OnPaint(sender, e);
					return;
				}
				if (this.childTool != null)
				{
					return;
				}

				this.DrawPaths(e);

				e.Graphics.SmoothingMode = SmoothingMode.HighQuality;

				// An element removed from the document has no parent node, so the selection is
				// dropped and no stale handles are drawn.
				if (this.selectedElement != null && this.selectedElement.ParentNode == null)
				{
					this.selectedElement = null;
				}

				if (this.selectedElement == null)
				{
					return;
				}
				
				// The anchors are cloned twice. One copy stays in element space for the mouse
				// handlers; the other is transformed to client space for drawing.
				PointF[] _Anchors = (PointF[])this.selectedElement.GetAnchors().Clone();
				if (_Anchors.Length == 0)
				{
					return;
				}
				this.anchors = (PointF[])_Anchors.Clone();
				this.viewMatrix = canvas.GetElementMatrix(selectedElement);
				viewMatrix.TransformPoints(_Anchors);

				// Handle half-size is two thirds of the canvas handle size. Example: HandleSize 6
				// gives 4, so each handle is 8 pixels across.
				float _Size = (this.canvas.HandleSize * 2) / 3f;

				e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
				using (Brush _Brush = new SolidBrush(this.canvas.SnapColor))
				{
					using (Pen _Pen = new Pen(ControlPaint.DarkDark(this.canvas.SnapColor), 1f))
					{
						// Circles and ellipses get round handles and centre guide lines; every
						// other element gets square handles.
						if (this.selectedElement is SVGCircleElement)
						{
							e.Graphics.DrawLine(this.canvas.CenterPen, _Anchors[0], _Anchors[1]);
							for (int i = 0; i < _Anchors.Length; i++)
							{
								PointF _Point = _Anchors[i];
								e.Graphics.DrawEllipse(_Pen, _Point.X - _Size, _Point.Y - _Size, _Size * 2, _Size * 2);
								e.Graphics.FillEllipse(_Brush, _Point.X - _Size, _Point.Y - _Size, _Size * 2, _Size * 2);
							}
						}
						else if (this.selectedElement is SVGEllipseElement)
						{
							e.Graphics.DrawLine(this.canvas.CenterPen, _Anchors[0], _Anchors[1]);
							e.Graphics.DrawLine(this.canvas.CenterPen, _Anchors[0], _Anchors[2]);

							e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
							for (int i = 0; i < _Anchors.Length; i++)
							{
								PointF _Point = _Anchors[i];
								e.Graphics.DrawEllipse(_Pen, _Point.X - _Size, _Point.Y - _Size, _Size * 2, _Size * 2);
								e.Graphics.FillEllipse(_Brush, _Point.X - _Size, _Point.Y - _Size, _Size * 2, _Size * 2);
							}
						}
						else
						{
							for (int i = 0; i < _Anchors.Length; i++)
							{
								PointF _Point = _Anchors[i];
								e.Graphics.DrawRectangle(_Pen, _Point.X - _Size, _Point.Y - _Size, 2 * _Size, 2 * _Size);
								e.Graphics.FillRectangle(_Brush, _Point.X - _Size, _Point.Y - _Size, 2 * _Size, 2 * _Size);
							}
						}
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Tool events are ignored here.
		/// </summary>
		protected override void OnToolEvent(object sender, ElementValueEventArgs e)
		{
		}

		/// <summary>
		/// Hit test from a container, with the current selection searched first.
		/// </summary>
		private SVGTransformableElement FindElementAt(PointF clientPoint, ContainerElement container)
		{
			return this.FindElement(clientPoint, container, null, true);
		}

		/// <summary>
		/// Returns the topmost element under a client point, or null. With selectionFirst, the
		/// current selection is searched before the container's children. Both lists are walked
		/// from last to first, so later entries win. A group whose path contains the point or whose
		/// outline is under it is searched recursively with selectionFirst off, and its result,
		/// even null, is returned. excludedElement is skipped.
		/// </summary>
		private SVGTransformableElement FindElement(PointF clientPoint, ContainerElement container, SVGElement excludedElement, bool selectionFirst)
		{
            SVGElementCollection _SVGElementCollection = this.canvas.GetDocument().GetSelection();
            PointF _Point = this.canvas.PointClientToView(clientPoint);
			if (selectionFirst)
			{
                for (int j = _SVGElementCollection.Count - 1; j >= 0; j--)
				{
                    SVGElement _SVGElement = _SVGElementCollection[j];
                    if (_SVGElement is IPathProvider && _SVGElement != excludedElement)
                    {
                        using (GraphicsPath _GPath = (_SVGElement as IPathProvider).GPath.Clone() as GraphicsPath)
                        {
                            // Each candidate path is cloned and moved to user space, so the
                            // element's own path stays untouched.
                            _GPath.Transform((_SVGElement as SVGTransformableElement).GetMatrixToUserSpace());
                           
                            if (_SVGElement is SVGGElement)
                            {
                                if (_GPath.IsVisible(clientPoint)
                                    || _GPath.IsOutlineVisible(clientPoint, Pens.Black))
                                {
                                    return this.FindElement(clientPoint, _SVGElement as SVGGElement, null, false);
                                }
                            }

                            // Leaf hits use the canvas element test against the view point.
                            if (_SVGElement is SVGStyleable && this.canvas.IsPointOnElement(_SVGElement as SVGStyleable, _Point))
                            {
                                return _SVGElement as SVGTransformableElement;
                            }
                        }
                    }
				}
			}

            _SVGElementCollection = container.ChildElements;
            for (int j = _SVGElementCollection.Count - 1; j >= 0; j--)
            {
                SVGElement _SVGElement = _SVGElementCollection[j];
                if (_SVGElement is IPathProvider && _SVGElement != excludedElement)
                {
                    using (GraphicsPath _GPath = (_SVGElement as IPathProvider).GPath.Clone() as GraphicsPath)
                    {
                        _GPath.Transform((_SVGElement as SVGTransformableElement).GetMatrixToUserSpace());

                        if (_SVGElement is SVGGElement)
                        {
                            if (_GPath.IsVisible(clientPoint)
                                || _GPath.IsOutlineVisible(clientPoint, Pens.Black))
                            {
                                return this.FindElement(clientPoint, _SVGElement as SVGGElement, null, false);
                            }
                        }

                        if (_SVGElement is SVGStyleable && this.canvas.IsPointOnElement(_SVGElement as SVGStyleable, _Point))
                        {
                            return _SVGElement as SVGTransformableElement;
                        }
                    }
                }
            }
            return null;
		}

		/// <summary>
		/// Writes a finished drag into the element's SVG attributes, and acts only in RESHAPE or
		/// MOVE. Attribute names and invariant-culture strings are collected in a table and applied
		/// with undo recording on. The records are then committed and the document's earlier
		/// recording flag is restored. In MOVE the active handle is -1, so each shape uses its own
		/// move branch.
		/// </summary>
		protected void ApplyHandleDrag(PointF clientPoint)
		{
			if (this.CurrentState != EditModes.EditMode.RESHAPE && this.CurrentState != EditModes.EditMode.MOVE)
			{
				return;
			}

			// The old selection area is invalidated before the change so it is erased; it is
			// invalidated again after the update.
			this.canvas.InvalidateSelection();

			SVGDocument _SVGDocument = this.canvas.GetDocument();
			// Earlier recording flag, restored at the end so a caller that was already recording
			// stays recording.
			bool _SVGElementChanged = _SVGDocument.IsRecording();

			int _HandleIndex = this.activeHandle;
            // Kept as SVGStyleable, the type whose UpdateAttribute applies the collected values.
            SVGStyleable _SVGStyleable = this.selectedElement;

			Hashtable _Parameters = new Hashtable();
			if (this.selectedElement is SVGCircleElement)
			{
				PointF P = this.ToDocumentPoint(clientPoint);
				// A move is written as a new centre: the original centre plus the document-space
				// distance from press to release.
				if (this.CurrentState == EditModes.EditMode.MOVE)
				{
					_HandleIndex = 0;
					PointF _Start = this.ToDocumentPoint(MouseDownPoint);
					P = new PointF(anchors[0].X + P.X - _Start.X, anchors[0].Y + P.Y - _Start.Y);					
				}

				_SVGDocument.SetRecording(true);
				switch (_HandleIndex)
				{
					case 0:
					{
						// InvariantCulture keeps a dot as the decimal separator whatever the
						// user's locale, as SVG number syntax requires.
						_Parameters.Add("cx", P.X.ToString(CultureInfo.InvariantCulture));
						_Parameters.Add("cy", P.Y.ToString(CultureInfo.InvariantCulture));

						break;
					}
					case 1:
					{
						// The radius is the distance from the centre to the release point, as in
						// the preview.
						float _Radius = (float)Math.Sqrt(Math.Pow((P.X - anchors[0].X), 2) + Math.Pow((P.Y - anchors[0].Y), 2));
						_Parameters.Add("r", _Radius.ToString(CultureInfo.InvariantCulture));

						break;
					}
				}
			}
            else if (this.selectedElement is SVGEllipseElement)
			{
				// Преобразуем заданные координаты
				PointF P = this.ToDocumentPoint(clientPoint);
				if (this.CurrentState == EditModes.EditMode.MOVE)
				{
					_HandleIndex = 0;
					// С учетом пикселного расстояния до первой точки вычисляем новую позицию точки ручки относительно базовой точки
					PointF _Start = this.ToDocumentPoint(MouseDownPoint);
					P = new PointF(anchors[0].X + P.X - _Start.X, anchors[0].Y + P.Y - _Start.Y);					
				}

				_SVGDocument.SetRecording(true);
				switch (_HandleIndex)
				{
					case 0:
					{
						_Parameters.Add("cx", P.X.ToString(CultureInfo.InvariantCulture));
						_Parameters.Add("cy", P.Y.ToString(CultureInfo.InvariantCulture));

						break;
					}
					case 1:
					{
						this.radiusX = Math.Abs(this.anchors[2].X - this.anchors[0].X);

						// Same ellipse solve as the preview: rx is kept and ry is found at the
						// release point. A Ko of zero adds no attribute.
						float _Ko = (float)Math.Round(1 - (float)Math.Pow(P.X - this.anchors[0].X, 2) / (float)Math.Pow(radiusX, 2), 2);
						if (_Ko == 0)
						{
							break;
						}
						float _RadiusY = (float)Math.Round(Math.Sqrt(Math.Pow(P.Y - this.anchors[0].Y, 2) / _Ko), 2);
						// A NaN result, from a release beyond the X radius, keeps the last
						// radiusY, which is written anyway.
						if (!float.IsNaN(_RadiusY))
						{
								this.radiusY = _RadiusY;
						}
						_Parameters.Add("ry", this.radiusY.ToString(CultureInfo.InvariantCulture));

						break;
					}
					case 2:
					{
						this.radiusY = Math.Abs(this.anchors[1].Y - this.anchors[0].Y);

						// Mirror of handle 1: ry is kept and rx is solved.
						float _Ko = (float)Math.Round(1 - (float)Math.Pow(P.Y - this.anchors[0].Y, 2) / (float)Math.Pow(radiusY, 2), 2);
						if (_Ko == 0)
						{
							break;
						}
						float _RadiusX = (float)Math.Round(Math.Sqrt(Math.Pow(P.X - this.anchors[0].X, 2) / _Ko), 2);
						if (!float.IsNaN(_RadiusX))
						{
							this.radiusX = _RadiusX;
						}
						_Parameters.Add("rx", this.radiusX.ToString(CultureInfo.InvariantCulture));

						break;
					}
				}
			}

			#region SVGLineElement
			else if (this.selectedElement is SVGLineElement)
			{
				_SVGDocument.SetRecording(true);

				this.canvas.SelectElement(this.selectedElement as SVGLineElement);

				PointF P = this.ToDocumentPoint(clientPoint);
				// Handle 0 moves the first endpoint and handle 1 the second. With no handle in
				// MOVE, both ends shift by the press-to-release distance. Example: ends (0,0) and
				// (10,0), press (5,5) and release (8,9) give (3,4) and (13,4).
				if (_HandleIndex == 0)
				{
					_Parameters.Add("x1", P.X.ToString(CultureInfo.InvariantCulture));
					_Parameters.Add("y1", P.Y.ToString(CultureInfo.InvariantCulture));
				}
				else if (_HandleIndex == 1)
				{
					_Parameters.Add("x2", P.X.ToString(CultureInfo.InvariantCulture));
					_Parameters.Add("y2", P.Y.ToString(CultureInfo.InvariantCulture));
				}
				else if (this.CurrentState == EditModes.EditMode.MOVE)
				{
                    PointF _LocationStart = this.ToDocumentPoint(this.MouseDownPoint);
                    float x1 = anchors[0].X + P.X - _LocationStart.X;
                    float y1 = anchors[0].Y + P.Y - _LocationStart.Y;
                    float x2 = anchors[1].X + P.X - _LocationStart.X;
                    float y2 = anchors[1].Y + P.Y - _LocationStart.Y;
					
					_Parameters.Add("x1", x1.ToString(CultureInfo.InvariantCulture));
					_Parameters.Add("y1", y1.ToString(CultureInfo.InvariantCulture));
					_Parameters.Add("x2", x2.ToString(CultureInfo.InvariantCulture));
					_Parameters.Add("y2", y2.ToString(CultureInfo.InvariantCulture));
				}
			}
			#endregion

			#region SVGRectElement, SVGImageElement
			else if (this.selectedElement is RoundedRectEditor)
			{
				// Start geometry comes from anchors 0 and 2, the top-left and bottom-right
				// corners. Only attributes that differ from it are written.
				float _StartX = this.anchors[0].X;
				float _StartY = this.anchors[0].Y;
				float _StartX2 = this.anchors[2].X;
				float _StartY2 = this.anchors[2].Y;
				float _StartWidth = _StartX2 - _StartX;
				float _StartHeight = _StartY2 - _StartY;

				PointF _Location = this.ToDocumentPoint(clientPoint);

				float _X = 0;
				float _Y = 0;
				float _X2 = 0;
				float _Y2 = 0;

				switch (_HandleIndex)
				{
					// Same corner rules as the preview: the opposite corner stays fixed, and Min
					// and Max keep the size positive.
					case 0:
					{
						_X = Math.Min(this.anchors[2].X, _Location.X);
						_Y = Math.Min(this.anchors[2].Y, _Location.Y);
						_Y2 = Math.Max(this.anchors[2].Y, _Location.Y);
						_X2 = Math.Max(this.anchors[2].X, _Location.X);

						if (_X != _StartX)
						{
							_Parameters.Add("x", _X.ToString(CultureInfo.InvariantCulture));
						}
						if (_Y != _StartY)
						{
							_Parameters.Add("y", _Y.ToString(CultureInfo.InvariantCulture));
						}
						if (_X2 - _X != _StartWidth)
						{
							_Parameters.Add("width", (_X2 - _X).ToString(CultureInfo.InvariantCulture));
						}
						if (_Y2 - _Y != _StartHeight)
						{
							_Parameters.Add("height", (_Y2 - _Y).ToString(CultureInfo.InvariantCulture));
						}

						break;
					}
					case 1:
					{
						_X = Math.Min(this.anchors[0].X, _Location.X);
						_Y = Math.Min(this.anchors[2].Y, _Location.Y);
						_Y2 = Math.Max(this.anchors[2].Y, _Location.Y);
						_X2 = Math.Max(this.anchors[0].X, _Location.X);

						if (_X != _StartX)
						{
							_Parameters.Add("x", _X.ToString(CultureInfo.InvariantCulture));
						}
						if (_Y != _StartY)
						{
							_Parameters.Add("y", _Y.ToString(CultureInfo.InvariantCulture));
						}
						if (_X2 - _X != _StartWidth)
						{
							_Parameters.Add("width", (_X2 - _X).ToString(CultureInfo.InvariantCulture));
						}
						if (_Y2 - _Y != _StartHeight)
						{
							_Parameters.Add("height", (_Y2 - _Y).ToString(CultureInfo.InvariantCulture));
						}

						break;
					}
					case 2:
					{
						_X = Math.Min(this.anchors[0].X, _Location.X);
						_Y = Math.Min(this.anchors[0].Y, _Location.Y);
						_Y2 = Math.Max(this.anchors[0].Y, _Location.Y);
						_X2 = Math.Max(this.anchors[0].X, _Location.X);

						if (_X != _StartX)
						{
							_Parameters.Add("x", _X.ToString(CultureInfo.InvariantCulture));
						}
						if (_Y != _StartY)
						{
							_Parameters.Add("y", _Y.ToString(CultureInfo.InvariantCulture));
						}
						if (_X2 - _X != _StartWidth)
						{
							_Parameters.Add("width", (_X2 - _X).ToString(CultureInfo.InvariantCulture));
						}
						if (_Y2 - _Y != _StartHeight)
						{
							_Parameters.Add("height", (_Y2 - _Y).ToString(CultureInfo.InvariantCulture));
						}

						break;
					}
					case 3:
					{
						_X = Math.Min(this.anchors[2].X, _Location.X);
						_Y = Math.Min(this.anchors[0].Y, _Location.Y);
						_Y2 = Math.Max(this.anchors[0].Y, _Location.Y);
						_X2 = Math.Max(this.anchors[2].X, _Location.X);

						if (_X != _StartX)
						{
							_Parameters.Add("x", _X.ToString(CultureInfo.InvariantCulture));
						}
						if (_Y != _StartY)
						{
							_Parameters.Add("y", _Y.ToString(CultureInfo.InvariantCulture));
						}
						if (_X2 - _X != _StartWidth)
						{
							_Parameters.Add("width", (_X2 - _X).ToString(CultureInfo.InvariantCulture));
						}
						if (_Y2 - _Y != _StartHeight)
						{
							_Parameters.Add("height", (_Y2 - _Y).ToString(CultureInfo.InvariantCulture));
						}

						break;
					}
					case 4:
					{
						// Radius handles write rx and ry with the same whole-number value, clamped
						// at zero, held in the radiusX field.
						this.radiusX = (int)Math.Max(0, this.anchors[1].X - _Location.X);

						_Parameters.Add("rx", this.radiusX.ToString(CultureInfo.InvariantCulture));
						_Parameters.Add("ry", this.radiusX.ToString(CultureInfo.InvariantCulture));
						break;
					}
					case 5:
					{
						this.radiusX = (int)Math.Max(0, _Location.Y - this.anchors[1].Y);

						_Parameters.Add("rx", this.radiusX.ToString(CultureInfo.InvariantCulture));
						_Parameters.Add("ry", this.radiusX.ToString(CultureInfo.InvariantCulture));
						break;
					}
				}

				// Если режим перемещения, смещаем координаты 
				// Точку пикселей перемещения определяем относительно
				// базовой точки угла прямоугольника, который лежит там где лежало изначальное место касания
				if (this.CurrentState == EditModes.EditMode.MOVE)
				{
					// A move shifts the top-left corner by the press-to-release distance. The
					// indexer is used instead of Add so that a key already in the table is
					// replaced rather than throwing.
					PointF _Start = this.ToDocumentPoint(MouseDownPoint);
					_X = this.anchors[0].X + _Location.X - _Start.X;
					_Y = this.anchors[0].Y + _Location.Y - _Start.Y;

					if (_X != _StartX)
					{
						_Parameters["x"] = _X.ToString(CultureInfo.InvariantCulture);
					}
					if (_Y != _StartY)
					{
						_Parameters["y"] = _Y.ToString(CultureInfo.InvariantCulture);
					}
				}
			}
			#endregion

			_SVGDocument.SetRecording(true);
			// Each collected attribute is applied while recording is on. An empty table changes
			// nothing, but the canvas is still refreshed and the records committed.
			foreach (string _AttributeName in _Parameters.Keys)
			{
				_SVGStyleable.UpdateAttribute(_AttributeName, _Parameters[_AttributeName].ToString()); 
			}			

			// Marks the canvas as having hit an element, then refreshes the outline and the
			// selection area so the changed shape is redrawn.
			this.canvas.HasHitElement = true;
            this.canvas.RefreshOutline();
            this.canvas.InvalidateSelection();
			// Commits the recorded updates, then restores the earlier recording flag.
			_SVGDocument.CommitUndoRecords();
			_SVGDocument.SetRecording(_SVGElementChanged);
		}

		/// <summary>
		/// Maps a client point into element coordinates with the inverse of viewMatrix. The matrix
		/// is cloned first so viewMatrix itself is not inverted.
		/// </summary>
		private PointF ToDocumentPoint(PointF clientPoint)
		{
			Matrix _MatrixBackTransform = this.viewMatrix.Clone();
			_MatrixBackTransform.Invert();
			PointF[] _PointStart = new PointF[] { clientPoint };
			_MatrixBackTransform.TransformPoints(_PointStart);
			_MatrixBackTransform.Dispose();
			return _PointStart[0];
		}

		/// <summary>
		/// Selects the topmost element under a client point, searching the selection first and then
		/// from the document root. Only the SELECT state acts, and a miss leaves the selection as
		/// it was.
		/// </summary>
		internal void SelectAt(PointF clientPoint)
		{
			EditModes.EditMode _Mode = this.CurrentState;
			switch (_Mode)
			{
				// Выделение объекта
				case EditModes.EditMode.SELECT:
				{
					if (this.canvas.GetDocument().GetRootElement() is ContainerElement)
					{
                        SVGTransformableElement _SVGElement = this.FindElement(clientPoint, this.canvas.GetDocument().GetRootElement() as ContainerElement, null, true);
						if (_SVGElement != null)
						{
							this.SetSelectedElement(_SVGElement);
						}
					}
					break;
				}

			}
		}

		/// <summary>
		/// Resets and disposes the child tool, drops the owner link and the selected element,
		/// clears the canvas drag origin, then resets the base class.
		/// </summary>
		internal override void Reset()
		{
			if (this.childTool != null)
			{
				this.childTool.Reset();
				this.childTool.Dispose();
			}
			this.childTool = null;
			this.OwnerTool = null;

			this.selectedElement = null;

			this.canvas.DragOrigin = Point.Empty;

			base.Reset();
		}

		/// <summary>
		/// Only the child tool's state is reset; this tool's own state is left as it is.
		/// </summary>
		internal override void ResetState()
		{
            if (this.childTool != null)
			{
                this.childTool.ResetState();
			}
		}

		/// <summary>
		/// The child tool gets keys first; the base class handles a key only when the child does
		/// not consume it.
		/// </summary>
		public override bool ProcessDialogKey(Keys keyData)
		{
			if (this.childTool != null)
			{
				bool _Plugin = this.childTool.ProcessDialogKey(keyData);
				if (_Plugin)
				{
					return true;
				}
			}
			return base.ProcessDialogKey(keyData);
		}
	}
}
