/*
 * Shows a live preview while a path element is dragged over the vector canvas, then inserts it
 * into the document on drop. On enter and over, the dragged element's GraphicsPath is copied into
 * primaryPath, centred on the pointer and mapped through the view transform. A connection then
 * searches for targets at its first and last points and marks them in secondaryPath. Any other
 * shape is snapped, with guides drawn into dashedPath. On drop, a symbol becomes a use reference
 * or a group of cloned children, and a connection gets endpoint coordinates and source/target ids;
 * both go through OnElementDropped before being appended. The fields carry the found targets,
 * their matched points and the snap offset from the drag events to the drop.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;

using EldaLix.SVG;
using EldaLix.SVG.BasicShapes;
using EldaLix.SVG.Document;
using EldaLix.SVG.DocumentStructure;
using EldaLix.Forms;
using ConnectionTools;
using EventArguments;

namespace DragDropBehaviors
{
	/// <summary>
	/// Drag-and-drop tool: the four drag handlers are attached in the constructor and detached in
	/// Dispose, and the mouse handlers do nothing.
	/// </summary>
	internal class ConnectionDropHandler : ShapeToolBase
	{
		/// <summary>
		/// Target found under the first point of the dragged connection's preview in the latest
		/// enter/over pass; null when none was found, and read on drop to write the source id.
		/// </summary>
		private Drawing.IPathProvider startConnection;
		/// <summary>
		/// Target found under the last point of the connection preview; read on drop to write the
		/// target id.
		/// </summary>
		private Drawing.IPathProvider endConnection;
		/// <summary>
		/// Point returned by the start target search; on drop it is compared for exact equality
		/// with the target's transformed ConnectionPoints to pick one connector index.
		/// </summary>
		private PointF ptStartConnection;
		private PointF ptEndConnection;
		/// <summary>
		/// Index returned by the target search; set to -1 before each search. A value &gt;= 0, or
		/// an empty returned rectangle, draws a small square marker instead of the returned
		/// rectangle.
		/// </summary>
		private int startConnectionIndex;
		private int endConnectionIndex;
		/// <summary>
		/// Sum of the horizontal and vertical snap distances from the latest DragOver of a
		/// non-connection shape; it is added to the client drop point so the dropped symbol lands
		/// where the snapped preview was.
		/// </summary>
		private PointF symbolOffset;

		public ConnectionDropHandler(EldaLix.Forms.VectorControl vectorControl) : base(vectorControl)
		{
			this.ptStartConnection = PointF.Empty;
			this.ptEndConnection = PointF.Empty;
			// -1 means no specific connection point has been matched yet.
			this.startConnectionIndex = -1;
			this.endConnectionIndex = -1;
			this.symbolOffset = PointF.Empty;

			canvas.DragEnter += VectorControl_DragEnter;
			canvas.DragOver += OnDragOver;
			canvas.DragDrop += VectorControl_DragDrop;
			canvas.DragLeave += OnDragLeave;
		}

		/// <summary>
		/// Unhooks the same four handlers the constructor attached, so a disposed tool no longer
		/// reacts to drags on the canvas.
		/// </summary>
		public override void Dispose()
		{
			canvas.DragEnter -= VectorControl_DragEnter;
			canvas.DragOver -= OnDragOver;
			canvas.DragDrop -= VectorControl_DragDrop;
			canvas.DragLeave -= OnDragLeave;

			base.Dispose();
		}

		/// <summary>
		/// Builds the first preview when a drag enters the canvas; DragOver then rebuilds it on
		/// every move.
		/// </summary>
		private void VectorControl_DragEnter(object sender, DragEventArgs e)
		{
			// IsRendering stays true for the whole drag and is cleared again on drop or leave.
			this.canvas.IsRendering = true;
			this.canvas.ResetRenderState();

			this.symbolOffset = PointF.Empty;

			if (e.Data.GetDataPresent(DragDropObject.DataFormat))
			{
				canvas.ResetRenderState();

				var dragData = e.Data.GetData(DragDropObject.DataFormat);
				// Data that is not an IPathElement leaves the effect unchanged, so the drop is not
				// accepted.
				if (dragData is IPathElement)
				{
					// The Copy flag is ORed into whatever effect is already set.
					e.Effect |= DragDropEffects.Copy;

					GraphicsPath gPath = null;
					bool isConnection = dragData is SVGConnectionElement;
					gPath = (dragData as IPathElement).GPath;

					SyncColors();

					this.startConnection = null;
					// Paths with fewer than two points get no preview; the connection code needs
					// distinct first and last points.
					if ((gPath != null) && (gPath.PointCount > 1))
					{
						this.primaryPath.AddPath(gPath, false);

						var bounds = this.primaryPath.GetBounds();
						var ptFormScreenLocation = new Point(e.X, e.Y);
						// e.X and e.Y are screen coordinates, so they are mapped to client and
						// then view coordinates first.
						var ptForm = this.canvas.PointToClient(new Point(e.X, e.Y));
						var ptView = this.canvas.PointClientToView(ptForm);

						using (var m = new System.Drawing.Drawing2D.Matrix())
						{
							// Moves the bounds centre onto the pointer: with the pointer at view
							// (100,50) and bounds X=10, Y=20, W=40, H=10, the shift is (100-10-20,
							// 50-20-5) = (70,25), taking the centre (30,25) to (100,50). The view
							// transform is applied afterwards so the preview is drawn in canvas
							// space.
							m.Translate((float)ptView.X - bounds.X - bounds.Width / 2f, (float)ptView.Y - bounds.Y - bounds.Height / 2f);
							this.primaryPath.Transform(m);
							this.primaryPath.Transform(this.canvas.GetViewTransform());

							if (isConnection)
							{
								PointF connectionPoint = PointF.Empty;
								RectangleF connectionRect = RectangleF.Empty;
								startConnectionIndex = -1;
								// The start of the connection is tested at the first path point
								// after both transforms.
								this.startConnection = FindConnectionTargetCore(primaryPath.PathPoints[0], ref connectionPoint, ref connectionRect, ref startConnectionIndex, ConnectionTargetType.StartElement, dragData as SVGConnectionElement);
								// Markers are 10-unit squares centred on the connection point;
								// 10/2 is integer division, giving an offset of 5.
								int customConnectionHitTestRadius = 10;
								if (this.startConnection != null)
								{
									// A matched point, or no rectangle, gets the small square;
									// otherwise the target's returned rectangle is outlined.
									if ((startConnectionIndex >= 0) || connectionRect.IsEmpty)
									{
										this.secondaryPath.AddRectangle(new RectangleF(connectionPoint.X - customConnectionHitTestRadius / 2, connectionPoint.Y - customConnectionHitTestRadius / 2, customConnectionHitTestRadius, customConnectionHitTestRadius));
									}
									else
										this.secondaryPath.AddRectangle(connectionRect);
									this.ptStartConnection = connectionPoint;
								}


								endConnectionIndex = -1;
								// The end is tested at the last point; connectionPoint and
								// connectionRect are passed by ref and overwritten by this second
								// search.
								this.endConnection = FindConnectionTargetCore(primaryPath.PathPoints[primaryPath.PointCount - 1], ref connectionPoint, ref connectionRect, ref endConnectionIndex, ConnectionTargetType.EndElement, dragData as SVGConnectionElement);
								if (this.endConnection != null)
								{
									if ((endConnectionIndex >= 0) || connectionRect.IsEmpty)
									{
										this.secondaryPath.AddRectangle(new RectangleF(connectionPoint.X - customConnectionHitTestRadius / 2, connectionPoint.Y - customConnectionHitTestRadius / 2, customConnectionHitTestRadius, customConnectionHitTestRadius));
									}
									else
										this.secondaryPath.AddRectangle(connectionRect);
									this.ptEndConnection = connectionPoint;
								}
							}
							else
							{
								// dashedPath collects the snap guides produced by ComputeSnaps.
								this.dashedPath.Reset();

								var bnds = this.primaryPath.GetBounds();

								// Snap results are applied by resetting m, appending translations to
								// it, then applying m to the path again, so the preview moves by the
								// summed snap distances only.
								var symbolOffsets = ComputeSnaps(this.dashedPath, this.primaryPath, SnapSides.Ignore);
								m.Reset();
								if (symbolOffsets != null)
								{
									foreach (var offset in symbolOffsets)
									{
										// Translations are appended, so they add up: +3 horizontal
										// and -2 vertical give a net shift of (3,-2).
										if (offset.IsHorizontal)
										{
											m.Translate(offset.Distance, 0, MatrixOrder.Append);
										}
										else
										{
											m.Translate(0, offset.Distance, MatrixOrder.Append);
										}
									}
								}
								this.primaryPath.Transform(m);
							}
						}

						// All three paths are invalidated so the canvas repaints the preview
						// areas.
						InvalidatePath(this.secondaryPath);
						InvalidatePath(this.dashedPath);
						InvalidatePath(this.primaryPath);
					}
				}
			}
		}

		/// <summary>
		/// Called on every pointer move. It clears the previous preview and rebuilds it from the
		/// drag data at the new position.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnDragOver(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DragDropObject.DataFormat))
			{
				var dragData = e.Data.GetData(DragDropObject.DataFormat);
				if (dragData is IPathElement)
				{
					e.Effect |= DragDropEffects.Copy;

					// The old areas are invalidated before the reset so the previous preview is
					// erased; the new areas are invalidated at the end.
					InvalidatePath(this.secondaryPath);
					InvalidatePath(this.dashedPath);
					InvalidatePath(this.primaryPath);

					this.secondaryPath.Reset();
					this.dashedPath.Reset();
					this.primaryPath.Reset();

					GraphicsPath gPath = null;
					bool isConnection = dragData is SVGConnectionElement;
					gPath = (dragData as IPathElement).GPath;

					SyncColors();

					// Same screen-to-client-to-view mapping as in DragEnter.
					var ptForm = this.canvas.PointToClient(new Point(e.X, e.Y));
					var ptView = this.canvas.PointClientToView(ptForm);

					this.startConnection = null;

					if ((gPath != null) && (gPath.PointCount > 1))
					{
						this.primaryPath.AddPath(gPath, false);

						var bounds = this.primaryPath.GetBounds();

						using (var m = new System.Drawing.Drawing2D.Matrix())
						{
							// Same centring translation as DragEnter, followed by the view
							// transform.
							m.Translate((float)ptView.X - bounds.X - bounds.Width / 2f, (float)ptView.Y - bounds.Y - bounds.Height / 2f);
							this.primaryPath.Transform(m);
							this.primaryPath.Transform(this.canvas.GetViewTransform());

							if (isConnection)
							{
								PointF connectionPoint = PointF.Empty;
								RectangleF connectionRect = RectangleF.Empty;
								startConnectionIndex = -1;
								// Start and end targets are looked up again at the new position,
								// with markers built as in DragEnter.
								this.startConnection = FindConnectionTargetCore(primaryPath.PathPoints[0], ref connectionPoint, ref connectionRect, ref startConnectionIndex, ConnectionTargetType.StartElement, dragData as SVGConnectionElement);
								int customConnectionHitTestRadius = 10;
								if (this.startConnection != null)
								{
									if ((startConnectionIndex >= 0) || connectionRect.IsEmpty)
									{
										this.secondaryPath.AddRectangle(new RectangleF(connectionPoint.X - customConnectionHitTestRadius / 2, connectionPoint.Y - customConnectionHitTestRadius / 2, customConnectionHitTestRadius, customConnectionHitTestRadius));
									}
									else
										this.secondaryPath.AddRectangle(connectionRect);
									this.ptStartConnection = connectionPoint;
								}


								endConnectionIndex = -1;
								this.endConnection = FindConnectionTargetCore(primaryPath.PathPoints[primaryPath.PointCount - 1], ref connectionPoint, ref connectionRect, ref endConnectionIndex, ConnectionTargetType.EndElement, dragData as SVGConnectionElement);
								if (this.endConnection != null)
								{
									if ((endConnectionIndex >= 0) || connectionRect.IsEmpty)
									{
										this.secondaryPath.AddRectangle(new RectangleF(connectionPoint.X - customConnectionHitTestRadius / 2, connectionPoint.Y - customConnectionHitTestRadius / 2, customConnectionHitTestRadius, customConnectionHitTestRadius));
									}
									else
										this.secondaryPath.AddRectangle(connectionRect);
									this.ptEndConnection = connectionPoint;
								}
							}
							else
							{
								this.dashedPath.Reset();

								var bnds = this.primaryPath.GetBounds();

								// Snaps are taken from ComputeSnapsWithElements here, and their
								// distances are also recorded for use on drop.
								var symbolOffsets = ComputeSnapsWithElements(this.dashedPath, this.primaryPath, SnapSides.Ignore, null, true, true);
								// Cleared before summing so offsets never carry over from an
								// earlier DragOver; when there are no snaps it stays zero and no
								// extra transform is applied.
								this.symbolOffset = PointF.Empty;
								if (symbolOffsets != null)
								{
									m.Reset();
									foreach (var offset in symbolOffsets)
									{
										if (offset.IsHorizontal)
										{
											// Example: horizontal snaps of 4 and -1 give
											// symbolOffset.X = 3, and the preview moves right by
											// 3.
											this.symbolOffset.X += offset.Distance;
											m.Translate(offset.Distance, 0, MatrixOrder.Append);
										}
										else
										{
											m.Translate(0, offset.Distance, MatrixOrder.Append);
											this.symbolOffset.Y += offset.Distance;
										}
									}
									this.primaryPath.Transform(m);
								}
							}
						}
					}

					InvalidatePath(this.primaryPath);
					InvalidatePath(this.secondaryPath);
					InvalidatePath(this.dashedPath);
				}
			}
		}

		/// <summary>
		/// Inserts the dropped element, then clears the drag state whatever the data was.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void VectorControl_DragDrop(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DragDropObject.DataFormat))
			{
				var dragData = e.Data.GetData(DragDropObject.DataFormat);
				if (dragData is IPathElement)
				{
					this.canvas.Focus();
					// Symbols are tested before connections.
					if (dragData is SVGSymbolElement)
					{
						InvalidatePath(this.primaryPath);
						InvalidatePath(this.secondaryPath);
						InvalidatePath(this.dashedPath);

						// The preview is cleared because the inserted element is drawn by the
						// document itself.
						this.dashedPath.Reset();
						this.secondaryPath.Reset();
						this.primaryPath.Reset();

						var symbol = dragData as SVGSymbolElement;
						string symbolId = (symbol as IPathElement).ID;

						var document = this.canvas.GetDocument();
						string curSymbolOffset = string.Empty;
						// The current recording state is saved so it can be restored after the
						// element is built with recording off.
						bool recordUndo = document.IsRecording();
						document.SetRecording(false);

						var symbolAddMode = SymbolAppendMode.UseRef;
						// The mode attribute is parsed case-insensitively; a value that cannot be
						// parsed is swallowed and UseRef stays the mode.
						if (symbol.HasAttribute(EldaLixAttributes.SymbolAppendModeAttribute))
						{
							try
							{
								symbolAddMode = (SymbolAppendMode)Enum.Parse(typeof(SymbolAppendMode), symbol.GetAttribute(EldaLixAttributes.SymbolAppendModeAttribute), true);
							}
							catch
							{ }
						}

						SVGElement insertedElement = null;
						if (symbolAddMode == SymbolAppendMode.UseRef)
						{
							// A copy is imported into defs only when no element with this symbol
							// id exists yet. Only then is the offset attribute read, so a repeated
							// drop leaves curSymbolOffset empty.
							var existingSymbol = document.SelectElementById(symbolId, new string[] { EldaLixDocumentCustomAttributes.SymbolIDAttribute });
							if (existingSymbol == null)
							{
								var newSymbol = document.ImportNode(symbol, true) as SVGElement;
								if (newSymbol != null)
								{
									newSymbol = document.AppendToDefs(newSymbol) as SVGElement;
									curSymbolOffset = newSymbol.GetAttribute(EldaLixAttributes.SymbolOffsetAttribute);
								}
							}

							var use = document.CreateElement(document.Prefix, SVGTypes.UseElement, document.NamespaceURI) as SVGElement;
							try
							{
								if (use != null)
								{
									// The use element links to the symbol through an href of "#"
									// plus the symbol id.
									use.SetAttribute(EldaLixAttributes.XLinkNamespace, SVGDocument.XlinkNamespaceUri, "#" + symbolId);
									var gpPath = (symbol as IPathElement).GPath;
									if ((gpPath != null) && (gpPath.PointCount > 1))
									{
										var bounds = gpPath.GetBounds();
										PointF ptForm = this.canvas.PointToClient(new Point(e.X, e.Y));
										// The snap offset from the last DragOver is added so the
										// symbol lands where the snapped preview was shown.
										ptForm = new PointF(ptForm.X + this.symbolOffset.X, ptForm.Y + this.symbolOffset.Y);
										// The text below is built with invariant culture so the
										// decimal separator is always a dot.
										var ptView = this.canvas.PointClientToView(ptForm);
										// The transform text uses invariant culture float
										// formatting.
										string svgTransform = "translate(" + ((float)ptView.X - bounds.X - bounds.Width / 2f).ToString(CultureInfo.InvariantCulture) + " " + ((float)ptView.Y - bounds.Y - bounds.Height / 2f).ToString(CultureInfo.InvariantCulture) + ")";
										// The translate centres the symbol's path bounds on the
										// drop point: view (200,120) with bounds (0,0,40,20) gives
										// "translate(180 110)".
										use.SetAttribute("transform", svgTransform);
										svgTransform = null;
									}

									// The offset is carried onto the use element only when it was
									// read from a newly added defs copy.
									if (curSymbolOffset.Trim().Length > 0)
									{
										use.SetAttribute(EldaLixAttributes.SymbolOffsetAttribute, curSymbolOffset);
									}

									insertedElement = use;
								}
							}
							catch
							{ }
						}
						else if (symbolAddMode == SymbolAppendMode.DirectAppend)
						{
							// DirectAppend builds a group of clones of the symbol's child
							// elements; text, comment and other non-element nodes are skipped.
							var element = document.CreateElement(document.Prefix, SVGTypes.GroupElement, document.NamespaceURI) as SVGElement;
							try
							{
								if (element != null)
								{
									if (symbol != null)
									{
										foreach (XmlNode node in symbol.ChildNodes)
										{
											if (node is XmlElement)
											{
												element.AppendChild(document.ImportNode(node.Clone(), true));
											}
										}
									}

									// A group with exactly one child is replaced by that child, so
									// the attributes copied below land on it directly.
									if ((element as SVGGElement).ChildElements.Count == 1)
										element = (element as SVGGElement).ChildElements[0];

									// Only a group that still holds zero or several children skips
									// the connection X/Y attributes.
									bool ignoreXYAttributes = element is SVGGElement;

									foreach (XmlAttribute attr in symbol.Attributes)
									{
										// The symbol's attributes are copied except the id, the
										// group markers, the symbol id and the append-mode
										// attribute.
										if ((attr.Name != EldaLixAttributes.IDAttribute) && (attr.Name != EldaLixAttributes.AP3GROUP)
											&& (attr.Name != EldaLixAttributes.APFGROUP)
											&& (attr.Name != EldaLixAttributes.APSymbolID)
											&& (attr.Name != EldaLixAttributes.SymbolAppendModeAttribute))
										{
											if ((!ignoreXYAttributes)
												|| ((attr.Name != EldaLixAttributes.SymbolConnectionXAttribute) && (attr.Name != EldaLixAttributes.SymbolConnectionYAttribute)))
											{
												element.SetAttribute(attr.Name, attr.Value);
											}
										}
									}

									// When the first child element is connectable, the symbol's
									// connection X/Y attributes are placed on that child.
									if ((element.FirstChildElement is SVGTransformableElement) && (element.FirstChildElement as SVGTransformableElement).Connectable)
									{
										if (symbol.HasAttribute(EldaLixAttributes.SymbolConnectionYAttribute))
											element.FirstChildElement.SetAttribute(EldaLixAttributes.SymbolConnectionYAttribute, symbol.GetAttribute(EldaLixAttributes.SymbolConnectionYAttribute));
										if (symbol.HasAttribute(EldaLixAttributes.SymbolConnectionXAttribute))
											element.FirstChildElement.SetAttribute(EldaLixAttributes.SymbolConnectionXAttribute, symbol.GetAttribute(EldaLixAttributes.SymbolConnectionXAttribute));
									}

									// The bounds come from the dragged symbol's path, as in the
									// use branch.
									var gpPath = (dragData as IPathElement).GPath;
									if ((gpPath != null) && (gpPath.PointCount > 1))
									{
										var bounds = gpPath.GetBounds();
										PointF ptForm = this.canvas.PointToClient(new Point(e.X, e.Y));
										ptForm = new PointF(ptForm.X + this.symbolOffset.X, ptForm.Y + this.symbolOffset.Y);
										var ptView = this.canvas.PointClientToView(ptForm);
										// The translate is written in front of any existing
										// transform: "translate(180 110)" with "scale(2)" gives
										// "translate(180 110)scale(2)". In SVG order the rightmost
										// transform applies first, so the scaled content is then
										// moved.
										string svgTransform = string.Format("{0}{1}", "translate(" + ((float)ptView.X - bounds.X - bounds.Width / 2f).ToString(CultureInfo.InvariantCulture) + " " + ((float)ptView.Y - bounds.Y - bounds.Height / 2f).ToString(CultureInfo.InvariantCulture) + ")", element.GetAttribute("transform"));
										element.SetAttribute("transform", svgTransform);
										svgTransform = null;
									}

									if (curSymbolOffset.Trim().Length > 0)
									{
										element.SetAttribute(EldaLixAttributes.SymbolOffsetAttribute, curSymbolOffset);
									}

									insertedElement = element;
								}

								// Recording is restored inside the try block, before any later
								// step can throw.
								document.SetRecording(recordUndo);
							}
							catch
							{ }
						}

						// Drop listeners run with recording off and may set DroppedInstance. Only
						// a non-null instance is imported and appended, with recording back in its
						// earlier state; if it stays null, nothing is inserted.
						if (insertedElement != null)
						{
							document.SetRecording(false);
							var reformatedEvent = new EldaLix.Forms.ElementDroppedEventArgs(insertedElement);
							this.canvas.OnElementDropped(reformatedEvent);
							document.SetRecording(recordUndo);

							if (reformatedEvent.DroppedInstance != null)
								this.canvas.ImportAndAppendElement(reformatedEvent.DroppedInstance, true, true);
						}
						// The saved recording state is restored whichever mode ran.
						document.SetRecording(recordUndo);
					}
					else if (dragData is SVGConnectionElement)
					{
						// The endpoints come from the preview path; with fewer than two points
						// both stay (0,0).
						var ptStartView = PointF.Empty;
						var ptEndView = PointF.Empty;
						if (this.primaryPath.PointCount > 1)
						{
							ptStartView = this.primaryPath.PathPoints[0];
							ptEndView = this.primaryPath.PathPoints[this.primaryPath.PointCount - 1];
						}

						InvalidatePath(this.primaryPath);
						InvalidatePath(this.secondaryPath);

						if (dragData is SVGConnectionElement)
						{
							var document = this.canvas.GetDocument();
							bool recordUndo = document.IsRecording();
							document.SetRecording(false);
							var connection = document.ImportNode(dragData as SVGConnectionElement, true) as SVGConnectionElement;

							// The preview points were mapped through the view transform, so
							// PointClientToView maps them back into document coordinates for x1,
							// y1, x2 and y2.
							ptStartView = this.canvas.PointClientToView(ptStartView);
							ptEndView = this.canvas.PointClientToView(ptEndView);

							connection.SetAttribute(EldaLixAttributes.x1Attribute, ptStartView.X.ToString(CultureInfo.InvariantCulture));
							connection.SetAttribute(EldaLixAttributes.y1Attribute, ptStartView.Y.ToString(CultureInfo.InvariantCulture));
							connection.SetAttribute(EldaLixAttributes.x2Attribute, ptEndView.X.ToString(CultureInfo.InvariantCulture));
							connection.SetAttribute(EldaLixAttributes.y2Attribute, ptEndView.Y.ToString(CultureInfo.InvariantCulture));

							// A target with a blank id first gets a generated unique id written
							// onto it, so the connection can refer to it as "#id".
							if (this.startConnection != null)
							{
								var startConnectable = this.startConnection as SVGTransformableElement;
								string startConnectorId = startConnectable.GetAttribute(EldaLixAttributes.IDAttribute);
								if ((startConnectorId == null) || (startConnectorId.Trim().Length == 0))
								{
									startConnectorId = this.canvas.GetDocument().GenerateUniqueId(startConnectable, this.canvas.GetDocument().RootElement);
									startConnectable.SetAttribute(EldaLixAttributes.IDAttribute, startConnectorId);
								}
								startConnectorId = "#" + startConnectorId;

								var mx = this.canvas.GetElementMatrix(startConnectable);
								try
								{
									// The points are cloned so TransformPoints does not change the
									// element's own array. They are moved into the same space as
									// ptStartConnection; an exact match appends the designator and
									// the index, and no match references the whole element.
									var connectionPoints = startConnectable.ConnectionPoints.Clone() as PointF[];
									mx.TransformPoints(connectionPoints);
									int idx = Array.IndexOf(connectionPoints, this.ptStartConnection);
									if ((idx >= 0) && (idx < connectionPoints.Length))
										startConnectorId += EldaLixAttributes.SPECIFIC_CONNECTOR_CONNECTOR_POINT_DESIGNATOR + idx.ToString();
									connectionPoints = null;
								}
								finally
								{
									// The element matrix is disposed even if transforming the
									// points throws.
									if (mx != null)
										mx.Dispose();
								}

								connection.SetAttribute(EldaLixAttributes.SourceObjectIDAttribute, startConnectorId);
							}

							// The end target gets the same id and connector-index handling and is
							// written as the target id.
							if (this.endConnection != null)
							{
								var endConnectable = this.endConnection as SVGTransformableElement;
								string endConnectorId = endConnectable.GetAttribute(EldaLixAttributes.IDAttribute);
								if ((endConnectorId == null) || (endConnectorId.Trim().Length == 0))
								{
									endConnectorId = this.canvas.GetDocument().GenerateUniqueId(endConnectable, this.canvas.GetDocument().RootElement);
									endConnectable.SetAttribute(EldaLixAttributes.IDAttribute, endConnectorId);
								}
								endConnectorId = "#" + endConnectorId;

								var mx = this.canvas.GetElementMatrix(endConnectable);
								try
								{
									var connectionPoints = endConnectable.ConnectionPoints.Clone() as PointF[];
									mx.TransformPoints(connectionPoints);
									int idx = Array.IndexOf(connectionPoints, this.ptEndConnection);
									if ((idx >= 0) && (idx < connectionPoints.Length))
										endConnectorId += EldaLixAttributes.SPECIFIC_CONNECTOR_CONNECTOR_POINT_DESIGNATOR + idx.ToString();
									connectionPoints = null;
								}
								finally
								{
									if (mx != null)
										mx.Dispose();
								}

								connection.SetAttribute(EldaLixAttributes.TargetObjectIDAttribute, endConnectorId);
							}

							// Listeners run with recording off. The append runs with recording on,
							// then the saved state is restored and the undo records are committed.
							document.SetRecording(false);
							var reformatedEvent = new EldaLix.Forms.ElementDroppedEventArgs(connection);
							this.canvas.OnElementDropped(reformatedEvent);
							document.SetRecording(true);
							if (reformatedEvent.DroppedInstance != null)
							{
								connection = this.canvas.ImportAndAppendElement(reformatedEvent.DroppedInstance, true, true)
									as SVGConnectionElement;
							}
							document.SetRecording(recordUndo);
							document.CommitUndoRecords();
						}

						// The connection preview is cleared after the insert.
						this.secondaryPath.Reset();
						this.primaryPath.Reset();
					}
				}
			}

			// These resets run for every drop, including data this handler ignores.
			this.canvas.SetContentVisible(true);

			this.startConnection = null;
			this.canvas.IsRendering = false;

			this.symbolOffset = PointF.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnDragLeave(object sender, EventArgs e)
		{
			// The drag left the canvas: the previews are erased and cleared, and the document is
			// left unchanged.
			this.canvas.IsRendering = false;
			InvalidatePath(this.secondaryPath);
			InvalidatePath(this.primaryPath);
			this.primaryPath.Reset();
			this.secondaryPath.Reset();

			this.startConnection = null;

			this.canvas.SetContentVisible(true);

			this.symbolOffset = PointF.Empty;
		}

		/// <summary>
		/// Mouse input is ignored; this tool reacts only to drag events.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnMouseDown(object sender, MouseEventArgs e)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnMouseMove(object sender, MouseEventArgs e)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnMouseUp(object sender, MouseEventArgs e)
		{
		}

		/// <summary>
		/// Draws the preview paths that the drag handlers built.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnPaint(object sender, PaintEventArgs e)
		{
			DrawPaths(e);
		}

		/// <summary>
		/// Tool events are ignored by this handler.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnToolEvent(object sender, ElementValueEventArgs e)
		{
		}
	}
}
