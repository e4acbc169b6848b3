using System;
using System.IO;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using EldaLix.Forms;
using EldaLix.SVG;
using EldaLix.SVG.Document;
using EldaLix.SVG.DataType;
using EldaLix.SVG.DocumentStructure;
using EldaLix.SVG.BasicShapes;
using System.Windows.Forms;
using System.Text;
using ConnectionTools;
using Operators;
using Messages;
using EventArguments;
using Resources2;
using Drawing;

namespace SvgShapeTools
{
	/// <summary>
	/// Represents the ability to draw any kind of svg element.
	/// </summary>
	internal class ShapeTool : ShapeToolBase
	{
		private PointF _start;
		private PointF? _end;
		private OpenFileDialog _dlg;
		private Hashtable _htCreator;
		private bool _clickDone = false;

		//The rectangle representing the ellipse when using the ellipse operator
		private RectangleF _rect;

		//starting angle for arc and pie
		private float _pieStart;
		//ending angle for pie and arc
		private float _pieEnd;
		//endpoint for arc and pie
		private PointF	_pieEndPoint;

		//Store point for Star operations
		private ArrayList _vertexList;
		//Offsets for the Star operations
		private float _MinToX;
		private float _MinToY;

		/// <summary>
		/// Default .ctor initializes a new instance of the ShapeTool
		/// </summary>
		/// <param name="design"></param>
		internal ShapeTool(VectorControl design)
			: base(design)
		{
			// initialize members
			_start = PointF.Empty;
			_end = null;
			_htCreator = new Hashtable();

			_rect = RectangleF.Empty;

			_pieEndPoint = PointF.Empty;
			
			_vertexList = new ArrayList();

			// create an openfile dialog; its filter and title are set when it is shown
			_dlg = new OpenFileDialog();
		}

		
		/// <summary>
		/// Frees the resources
		/// </summary>
		public override void Dispose()
		{
			// Free the resources 
			_dlg.Dispose();
			_dlg = null;
			_htCreator = null;

			base.Dispose ();
		}


		internal override bool IsSnapEnabled()
		{
			return true;
		}

		internal bool IsConstrained
		{
			get{return _clickDone;}
		}

		
		protected override void OnMouseDown( object sender, MouseEventArgs e )
		{
			try
			{
				// if the design is readonly then return immediately
				if( !CheckCursorTarget() )
					return;

				if( e.Button == MouseButtons.Left )
					isDragging = true;

				_vertexList.Clear();

				_start = new PointF( (float)e.X, (float)e.Y );

				_end = null;
				
				// reset the path
				this.primaryPath.Reset();
			}
			catch 
			{
				// trap all error
			}
		}

		
		protected override void OnMouseMove( object sender, MouseEventArgs e )
		{
			try
			{				
				// if the design is readonly then return immediately
				if( !CheckCursorTarget() )
					return;

				canvas.Cursor = canvas.GetCurrentCursor();

				// check for the left button and the mouse down
				if( e.Button == MouseButtons.Left && isDragging )
				{
					// reset both the paths
					InvalidatePath( this.primaryPath );
					InvalidatePath( this.dashedPath );
					this.primaryPath.Reset();
					this.dashedPath.Reset();

					PointF endPoint = new PointF( (float)e.X, (float)e.Y );
				
					// create a graphicspath for the interaction
					bool isPieOrArc = OperatorClassifier.IsPieOrArc( canvas.CurrentOperator );
					if( !isPieOrArc || ( isPieOrArc && !this.IsConstrained ) )
					{
						if( canvas.CurrentOperator != Operator.Line)
						{
							this.primaryPath.AddLine( _start, endPoint );

							// get the bounding rectangle of the current path
							RectangleF rectF = this.primaryPath.GetBounds();

							SnapSides alignment = SnapSides.Center | SnapSides.Middle;
							if(e.X > _start.X) {
								alignment |= SnapSides.Right;
							} else {
								alignment |= SnapSides.Left;
							}
							if(e.Y > _start.Y) {
								alignment |= SnapSides.Bottom;
							} else {
								alignment |= SnapSides.Top;
							}
							// Snap candidates are computed from the raw drag line's bounds; each
							// hit rescales that line about _start so the dragged edge lands on the
							// snap position, and the snapped corner becomes _end.
							SnapResult[] c = ComputeSnapsCore(this.dashedPath, this.primaryPath, alignment, null, false, false, false);
							if (c != null) {
								using (Matrix matrix = new Matrix()) {
									// The scale must happen with _start at the origin, so the
									// anchor corner stays fixed while the opposite edge moves.
									matrix.Translate(-_start.X, -_start.Y);
									foreach(SnapResult curve in c)
									{
										float scaleX, scaleY;
										// A zero width or height would divide by zero below, so
										// those axes are skipped; a vertical drag never snaps
										// horizontally.
										if (curve.IsHorizontal && rectF.Width > 0) {
											float x = curve.Position;
											scaleX = x - rectF.Left;
											if(curve.Side == SnapSides.Left) {
												scaleX = rectF.Right - x;
											} else if(curve.Side == SnapSides.Center) {
												// Snapping to a centre means the start-to-snap
												// distance is half the new width; dragging from x=10
												// to a centre line at x=40 gives a width of 60.
												scaleX = 2 * (float)System.Math.Abs(x - (float)_start.X);
											}
											// Divides the wanted extent by the current one to get
											// a factor; a wanted width of 60 over a current width
											// of 30 scales by 2.
											scaleX = scaleX / rectF.Width;
											matrix.Scale(scaleX, 1, MatrixOrder.Append);
										} else if (!curve.IsHorizontal && rectF.Height > 0) {
											float y = curve.Position;
											scaleY = y - rectF.Top;
											if(curve.Side == SnapSides.Top) {
												scaleY = rectF.Bottom - y;
											} else if(curve.Side == SnapSides.Middle) {
												scaleY = 2f * (float)System.Math.Abs(y - (float)_start.Y);
											}
											scaleY = scaleY / rectF.Height;
											matrix.Scale(1, scaleY, MatrixOrder.Append);
										}
									}
									matrix.Translate(_start.X, _start.Y, MatrixOrder.Append);
									this.primaryPath.Transform(matrix);
									rectF = this.primaryPath.GetBounds();
									float newX = rectF.Right;
									float newY = rectF.Bottom;
									// The snapped corner is taken on the side the mouse moved to,
									// so dragging up or left picks Top or Left rather than Bottom
									// or Right.
									if (e.Y <= _start.Y) {
										newY = rectF.Top;
									}
									if (e.X <= _start.X) {
										newX = rectF.Left;
									}
									// The path only carried the snap geometry; it is cleared so
									// draw() can build the real preview from the snapped end
									// point.
									this.primaryPath.Reset();
									endPoint = new PointF(newX, newY);
									_end = endPoint;
								}
							} else {
								// With no snap, the mouse-up position is used instead of a stale
								// snapped point.
								_end = null;
							}
						}
					}

					// add the current point
					if(_vertexList.Count > 0)
					{
						// Points are only recorded once they are more than 6 pixels from the last
						// one. Since the list is cleared on mouse down and only grows from a
						// non-empty list, this branch does nothing unless something else seeds it.
						PointF pCurr = (PointF)_vertexList[_vertexList.Count - 1];
						if(Math.Sqrt(Math.Pow(endPoint.X - pCurr.X,2) + Math.Pow(endPoint.Y - pCurr.Y,2)) > 6)
						{
							_vertexList.Add(endPoint);

							//use to compute the offset for the Star
							_MinToX = (int)Math.Min(_MinToX, endPoint.X);
							_MinToY = (int)Math.Min(endPoint.Y, _MinToY);
						}
					}


					this.draw( _start, endPoint, canvas.CurrentOperator );

				}//if left down
				//to end the pie or arc after the first click
				else if(OperatorClassifier.IsPieOrArc( this.canvas.CurrentOperator ) && _clickDone) 
				{
					InvalidatePath( this.primaryPath );

					this.primaryPath.Reset();
					
					this.draw( _start, new PointF( (float)e.X, (float)e.Y ), canvas.CurrentOperator );
				}

				// paint the path no matter what since something will happen based on the position of the mouse( pie and arc )
				InvalidatePath( this.primaryPath );
				InvalidatePath( this.dashedPath );

			}
			catch( Exception err )
			{
				canvas.GetDocument().OnLoadError( new ObjectsEventArgs( new object[] { err.Message, err.StackTrace }, ErrorSeverity.Error ) );
			}
		}

		protected override void OnMouseUp( object sender, MouseEventArgs e )
		{
			try
			{
				base.OnMouseUp (sender, e);

				// if the design is readonly then return immediately				
				if( !CheckCursorTarget() )
					return;

				//clear the paths
				InvalidatePath( this.primaryPath );
				InvalidatePath( this.dashedPath );

				if( e.Button == MouseButtons.Left && isDragging )
				{
					bool isPieOrArc = OperatorClassifier.IsPieOrArc( canvas.CurrentOperator );

					// create the new item on mouse up
					if( !isPieOrArc || ( isPieOrArc && this.IsConstrained ) )
					{
						// The snapped end point is preferred; without a snap the release position
						// is used.
						// CreateElement turns recording off and returns early for a shape too small to
						// make, so the recording state is put back here.
						bool wasRecording = canvas.GetDocument().IsRecording();
						IPathProvider r = CreateElement( _start, _end.HasValue ? _end.Value : new PointF((float)e.X, (float)e.Y), canvas.CurrentOperator );
						canvas.GetDocument().SetRecording(wasRecording);
						if( r!=null )
						{
							// call the undo action
							bool b = canvas.GetDocument().IsRecording();
							canvas.GetDocument().SetRecording(true);
							canvas.ImportElement( (SVGElement)r );
							canvas.GetDocument().SetRecording(b);
						}
						_end = null;
						this.primaryPath.Reset ();
						this.dashedPath.Reset ();
					}

					// the first click after this point will be interpreted as a process finishing
					if (isPieOrArc)
					{
						// A pie or arc takes two gestures: the first drag sets the ellipse and the
						// second finishes the angle. Toggling here switches between those phases.
						_clickDone = !_clickDone;
					} else {
						_clickDone = false;
					}
				}
				// finish the appropriate action
				isDragging = false;

				//clear the paths
				InvalidatePath( this.primaryPath );
				InvalidatePath( this.dashedPath );

				canvas.SetContentVisible(true);
			}
			catch( Exception err )
			{
				canvas.GetDocument().OnLoadError( new ObjectsEventArgs( new object[] { err.Message, err.StackTrace }, ErrorSeverity.Error ) );
			}
		}

		protected override void OnPaint( object sender, PaintEventArgs e )
		{
		    DrawPaths( e );
		}
		
		protected override void OnToolEvent(object sender, ElementValueEventArgs e)
		{
			
		}
				
		
		/// <summary>
		/// It draws the preview based on the operator depending
		/// on where the user's mouse is moving.
		/// </summary>
		/// <param name="start">The point where the user started drawing.</param>
		/// <param name="endPoint">The point where the drawing is to be finished.</param>
		/// <param name="op">The operator to draw.</param>
		private void draw( PointF start, PointF endPoint, Operator op)
		{

			//do the changes on screen coords to support zoom and pan
			start = canvas.PointClientToView( start );
			endPoint = canvas.PointClientToView( endPoint );

			using( GraphicsPath agp = new GraphicsPath() )
			{
				// first calculate the x and y and height and width float values
				
				float rectTop = (float)Math.Min(start.X,endPoint.X);
				float rectLeft = (float)Math.Min(start.Y,endPoint.Y);
				float rectBottom = (float)Math.Max(start.X, endPoint.X);
				float rectRight = (float)Math.Max(start.Y, endPoint.Y);
				float width  = rectBottom - rectTop;
				float height = rectRight - rectLeft;
				float radiusX = 0;
				float radiusY = 0;
				float mRadius = 0;

				switch( op )
				{
					case Operator.Rectangle:
					{
						// get the radius of the rectangle
						radiusX = canvas.RadiusOfRectangle;

						radiusY = radiusX;

						if( (Control.ModifierKeys & Keys.Shift) == Keys.Shift )
						{
							width = height = ( float )Math.Max( width, height );

							// When the drag goes left or up, the square is shifted so its far edge
							// stays at the start point.
							rectTop = ( start.X - endPoint.X ) < 0 ? start.X : start.X - height;
							rectLeft = ( start.Y - endPoint.Y ) < 0 ? start.Y : start.Y - width;
						}

						// this is the rectangle
						RectangleF r = new RectangleF( rectTop, rectLeft, width, height );
						
						// if the width is less than half or 0 then don't draw it
						if( width < 0.5 || height < 0.5 )
							return;

						if (radiusX == 0)
						{
							radiusX = radiusY;
						}
						else if (radiusY == 0)
						{
							radiusY = radiusX;
						}

						// Corner radii are clamped to half of each side so opposite arcs cannot
						// overlap.
						radiusX = (float)Math.Min(r.Width/2, radiusX);
						radiusY = (float)Math.Min(r.Height/2, radiusY);

						// draw the rectangle now
						if (radiusX == 0 && radiusY == 0)
						{
							agp.AddRectangle(r);
						}
						else
						{
							// top line
							float right = r.X + r.Width - radiusX;
							agp.AddLine(r.X + radiusX, r.Y, right, r.Y);
							// Each corner uses an arc with a bounding box twice the radius, going
							// clockwise from 270 degrees, which is the top edge.
							agp.AddArc(right - radiusX, r.Y, radiusX*2, radiusY*2, 270, 90);
							
							// bottom right corner
							float bottom = r.Y + r.Height - radiusY;
							agp.AddLine(r.Right, r.Y + radiusY, rectBottom, bottom);
							agp.AddArc(r.Right-radiusX*2, bottom-radiusY, radiusX*2, radiusY*2, 0, 90);
							
							// bottom line
							agp.AddLine(r.Right - radiusX, r.Y + r.Height, r.X + radiusX, r.Y + r.Height);
							agp.AddArc(r.X, bottom - radiusY, radiusX*2, radiusY*2, 90, 90);
							
							// left line
							agp.AddLine(r.X, bottom, r.X, r.Y + radiusY);
							agp.AddArc(r.X, r.Y, radiusX*2, radiusY*2, 180, 90);
							
							// close the path
							agp.CloseFigure();
						}
						break;
					}

					case Operator.Ellipse:
					case Operator.Pie:
					case Operator.Arc:
					{
						//Case of Pie or Arc
						if( _clickDone )
						{
							if( !_rect.IsEmpty )
							{
								// setup the start and end point s based on the rect
								start = new PointF(_rect.X + _rect.Width/2, _rect.Y + _rect.Height/2);

								// draw a line to the endpoint given and to the original point
								PointF p = endPoint;
								endPoint = _pieEndPoint;
								// Despite its name, DistanceBetween is used here as an angle
								// source. The sweep is the difference from the stored first-phase
								// end point to the current point.
								float startAngle = DistanceBetween(start, endPoint);
								float endAngle = DistanceBetween(start, p);
                                
								endAngle = endAngle - startAngle;
								// A sweep of zero or less is wrapped into the range (0, 360], so a
								// full turn draws a complete ellipse instead of an empty pie.
								if (endAngle <= 0) {
									endAngle = endAngle + 360;
								}
								if (endAngle == 360) {
									agp.AddEllipse(_rect.X,_rect.Y,_rect.Width, _rect.Height);
								} else {
									agp.AddPie(_rect.X, _rect.Y, _rect.Width, _rect.Height, startAngle, endAngle);
								}
								
								_pieStart = startAngle;
								// The absolute end angle may go past 360; CreateElement subtracts
								// 360 once.
								_pieEnd = endAngle + startAngle;
							}

							break;
						}

						// Remembers the last drag point of the first phase; it becomes the start
						// ray of the pie or arc.
						_pieEndPoint = endPoint;

						// people usually use an ellipse to create the circle to
						// use the modifier keys to create the circle. one on
						// from the current point with the ctrl key and the other
						// from the starting point with just the shift key

						// if the shift is clicked, a circle is drawn from the current point
						if( (Control.ModifierKeys == Keys.Shift) )
						{
							// The diameter is the larger side, so the circle covers the whole drag
							// box.
							mRadius = ( float )Math.Max( rectBottom - rectTop, rectRight - rectLeft );
                            

							agp.AddEllipse( ( start.X - endPoint.X ) < 0 ? start.X : start.X - mRadius , 
											( start.Y - endPoint.Y ) < 0 ? start.Y : start.Y - mRadius , 
											mRadius,
											mRadius );

						}//if shift
						// if the shift and the control is both  clicked, a circle with a radius of the deltax or h whichever is greater is drawin
						else if( ( Control.ModifierKeys == ( Keys.Shift | Keys.Control ) ) )
						{
							// the radius is calculated depending on the max height or width from
							//origin
							mRadius = ( float )Math.Max( rectRight - rectLeft, rectBottom - rectTop );
							
							rectTop = start.X - mRadius;
							rectLeft = start.Y - mRadius;						
							
							
							agp.AddEllipse( rectTop, rectLeft, 2 * mRadius, 2 * mRadius );
						}//if shift and control
						
						// if only the control button is pressed, then the drawing will occur such that the start point is the center of the ellipse
						else
						{
							// calculate the radius and the store the ellipse
							// if the control is pressed then 
							if( Control.ModifierKeys == Keys.Control )
							{
								// With Ctrl the start point is the centre; a drag of 30 by 20
								// gives an ellipse 60 wide and 40 high.
								rectTop = (float) (start.X - Math.Abs( endPoint.X - start.X ) );
								rectLeft = (float)(start.Y - Math.Abs( endPoint.Y - start.Y ) );

								width = (float)( Math.Abs(endPoint.X - start.X) ) * 2;
								height = (float)( Math.Abs(endPoint.Y - start.Y) ) * 2;
							}
							
							agp.AddEllipse( rectTop, rectLeft, width, height  );

						}

						// These bounds are kept in transformed space for the second pie or arc
						// phase and for CreateElement; an empty rectangle means there is no first
						// phase.
						this._rect = agp.GetBounds();
                        
						break;

					}//ellipse and pie

					case Operator.Line:
					{
						agp.AddLine(start, endPoint);
						break;
					}

					case Operator.Star:
					{
						Star star = canvas.Star;

						int nVertex = star.NumberOfVertexes;				//number of points
						// The angle between neighbouring outer vertices; 5 points gives 72
						// degrees.
						Double aAngle = (2*Math.PI)/nVertex;				//angle
						GraphicsPath vGp = new GraphicsPath(); 

						Double xo = 0, yo = 0;
						Double radius = Math.Sqrt(Math.Pow(start.X - endPoint.X, 2) + Math.Pow(start.Y - endPoint.Y, 2));
						float ind = canvas.Star.Indent;

						int dF = nVertex;
						// An indent below 1 doubles the slots so every other one holds an inner
						// point. An indent of 1 or more gives a regular polygon with one slot per
						// vertex.
						if(ind < 1)//To create a star (not a regular polygon)
						  dF = nVertex*2;
						
						Point[] pP = new Point[dF];//Verticies in the star
						if(radius > 0)
						  {
							// The first vertex points at the mouse. Asin only covers -90 to 90
							// degrees, so a drag to the left is mirrored with pi minus the angle.
							Double aAlpha = Math.Asin((endPoint.Y-start.Y)/radius);
							if(endPoint.X < start.X)
							   aAlpha = Math.PI - aAlpha;

							Point P2 = Point.Empty;
							int i = 0;
							while(i < dF)
							{
							  // When dF is twice nVertex, i moves in steps of 2 and the division
							  // by 2 keeps outer vertices aAngle apart.
							  Double alpha = aAlpha + aAngle*((double)i/(double)(dF/nVertex));

							  xo = radius*Math.Cos(alpha);
							  yo = radius*Math.Sin(alpha);
							  pP[i] = new Point((int)(start.X + xo),(int)(start.Y + yo));
							  
							  //create the periferal points in the star
							  if(dF == nVertex*2)
							  {
								//Insert periferal point
								if(!P2.IsEmpty)
								  {
									// An inner point is the midpoint of two outer vertices pulled
									// toward the centre by the indent factor; with an indent of
									// 0.5 it sits halfway to the centre.
									Point P = new Point((P2.X+pP[i].X)/2,(P2.Y+pP[i].Y)/2);
									P = new Point((int)(start.X + ind*(P.X-start.X)),(int)(start.Y + ind*(P.Y-start.Y)));
									pP[i-1] = P;
								  }

								P2 = pP[i];//remember last vertex

								//move first vertex to last periferal point
								if(i == (nVertex*2-2))
								  {
									Point P = new Point((pP[0].X+pP[i].X)/2,(pP[0].Y+pP[i].Y)/2);
									P = new Point((int)(start.X + ind*(P.X-start.X)),(int)(start.Y + ind*(P.Y-start.Y)));
									pP[i+1] = P;
								  }
								//Insert periferal point end
							  }
							  //create the periferal points in the star end

							  i = i + dF/nVertex;
							}
							agp.AddPolygon(pP);
						  }

						break;
					}

					case Operator.Image:
					{
						agp.AddRectangle(new RectangleF(rectTop, rectLeft, width, height));
						break;
					}
					
					case Operator.Shape:
					{
						if(canvas.ActivePathElement != null)
						{
							rectTop = start.X;
							rectLeft = start.Y;
							rectBottom = endPoint.X;
							rectRight = endPoint.Y;

							width = (float)(rectBottom - rectTop);
							height = (float)(rectRight - rectLeft);

							agp.AddPath(((IPathElement)canvas.ActivePathElement).GPath, false);

							RectangleF Callinfo = EldaLix.SVG.DocumentStructure.SVGGElement.ComputeGPathBoundingBox(agp);
							
							using(Matrix MatrixRect = new Matrix())
							{
								// The net effect is to scale the shape about its own origin to the
								// drag size, then move it to the start point. A drag to the left
								// or up gives negative factors, which mirror the shape.
								MatrixRect.Translate(rectTop - Callinfo.X, rectLeft - Callinfo.Y);
								MatrixRect.Translate((float)Callinfo.X, (float)Callinfo.Y);
								MatrixRect.Scale((float)width / (float)Callinfo.Width, (float)height / (float)Callinfo.Height);
								MatrixRect.Translate(-(float)Callinfo.X, -(float)Callinfo.Y);
								agp.Transform(MatrixRect);
							}
						}
						break;						
					}

					default:
					{
						break;
					}

				}//switch

				// create a matrix and set the path for curves and drawings
				this.primaryPath = ( GraphicsPath )agp.Clone ();
				this.primaryPath.Transform( canvas.GetViewTransform() );
				return;
			}//using
		}


		/// <summary>
		/// Creates a SVGElement given two points and the current operator.
		/// </summary>
		/// <param name="start">The starting point.</param>
		/// <param name="endPoint">The ending point.</param>
		/// <param name="op">The area to operate on.</param>
		/// <returns>The created svg element.</returns>
		private IPathProvider CreateElement( PointF start, PointF endPoint, Operator op)
		{
			PointF sStart = this.canvas.PointClientToView(start);
			PointF sEnd = this.canvas.PointClientToView(endPoint);

			// first calculate the x and y  and height and width float values
			float rectTop = (float)Math.Round(Math.Min(sStart.X, sEnd.X), 2);
			float rectLeft = (float)Math.Round(Math.Min(sStart.Y, sEnd.Y), 2);
			float rectBottom = (float)Math.Round(Math.Max(sStart.X, sEnd.X), 2);
			float rectRight = (float)Math.Round(Math.Max(sStart.Y, sEnd.Y), 2);

			
			float width = rectBottom - rectTop;
			float height = rectRight - rectLeft;
			float radiusX = 0;
			float radiusY = 0;
			float mRadius = 0;

			// get the scale ratio
			float scaleRatio = this.canvas.ScaleRatio;

			// store the returnal object
			SVGElement retVal = null;
			
			// lock the current document
			SVGDocument doc = canvas.GetDocument();
			bool wasVerif = doc.IsRecording();
			doc.SetRecording(false);

			switch( op )
			{
				case Operator.Ellipse:
				{       
					// if the shift key is pressed, then draw a circle with the radius being the max height or width
					if( (Control.ModifierKeys == Keys.Shift ) )
					{
						// calculate the delta X or delta y, which ever is greater
						mRadius = ( float )Math.Max( rectRight - rectLeft, rectBottom - rectTop )/2;
						// A zero-size drag creates no element. This return leaves recording
						// switched off, because the restore at the end is skipped.
						if (mRadius == 0) return null;

						// setup the origin
						rectTop = ( sStart.X - sEnd.X ) < 0 ? sStart.X : sStart.X - mRadius*2;
						rectLeft = ( sStart.Y - sEnd.Y ) < 0 ? sStart.Y : sStart.Y - mRadius*2;

						// setup the radius
						rectRight = rectTop + mRadius;
						rectBottom = rectLeft + mRadius;

						// setup the circle element
						retVal = doc.CreateElement( "svg:circle" ) as SVGElement;
						SVGCircleElement circle = ( SVGCircleElement )retVal;
						circle.SetAttribute("cx", rectRight.ToString(CultureInfo.InvariantCulture) );
						circle.SetAttribute("cy", rectBottom.ToString(CultureInfo.InvariantCulture) );
						circle.SetAttribute("r", mRadius.ToString(CultureInfo.InvariantCulture) );

					}//if shift
					// if the control key and the shift key are no then create the circle from the
					// current distance and the 0 , 0 point should give the real radius
					else if( (Control.ModifierKeys == ( Keys.Shift | Keys.Control ) ))
					{
						// setup the circle element
						retVal = doc.CreateElement( "svg:circle" ) as SVGElement;
						SVGCircleElement circle = ( SVGCircleElement )retVal;
						mRadius = ( float )Math.Max((float)Math.Abs(sStart.Y - sEnd.Y),(float)Math.Abs(sStart.X - sEnd.X));
						if (mRadius == 0) return null;

						circle.SetAttribute("cx", sStart.X.ToString(CultureInfo.InvariantCulture));
						circle.SetAttribute("cy", sStart.Y.ToString(CultureInfo.InvariantCulture));
						circle.SetAttribute("r", mRadius.ToString(CultureInfo.InvariantCulture) );
					}//if shift and control
					else//If not the shift and not the control
					{
						// setup the circle element
						retVal = doc.CreateElement( "svg:ellipse" ) as SVGElement;
						SVGEllipseElement ellipse = ( SVGEllipseElement )retVal;

						// create an ellipse that ctrl is being pressed
						if( Control.ModifierKeys == Keys.Control )
						{
							ellipse.SetAttribute( "cx", sStart.X.ToString(CultureInfo.InvariantCulture) );
							ellipse.SetAttribute( "cy", sStart.Y.ToString(CultureInfo.InvariantCulture) );
							ellipse.SetAttribute( "rx", Math.Round(Math.Abs(sEnd.X - sStart.X),0).ToString(CultureInfo.InvariantCulture) );
							ellipse.SetAttribute( "ry", Math.Round(Math.Abs(sEnd.Y - sStart.Y),0).ToString(CultureInfo.InvariantCulture) );
						}
						else
						{
							// calculate the radius
							float cx = (float) rectTop + (width/2);
							float cy = (float) rectLeft + (height/2);

							// calculate the rx and ry
							radiusX = width/2;
							radiusY = height/2;
							
							ellipse.SetAttribute( "cx", cx.ToString(CultureInfo.InvariantCulture) );
							ellipse.SetAttribute( "cy", cy.ToString(CultureInfo.InvariantCulture) );
							ellipse.SetAttribute( "rx", radiusX.ToString(CultureInfo.InvariantCulture)   );
							ellipse.SetAttribute( "ry", radiusY.ToString(CultureInfo.InvariantCulture)  );
						}
					}
					
					break;
				}//ellipse
				case Operator.Rectangle:
				{
					// get the radius of the rectangle
					radiusX = canvas.RadiusOfRectangle;
					radiusY = radiusX;

					// need to keep half of it
					if( width == 0 || height == 0 )
						return null;

					// if only shift is pressed then keep creating a square
					if( ( Control.ModifierKeys & Keys.Shift ) == Keys.Shift )
					{
						width = height = ( float )Math.Max( width, height );
						rectTop = ( sStart.X - sEnd.X ) < 0 ? sStart.X : sStart.X - width;
						rectLeft = ( sStart.Y - sEnd.Y ) < 0 ? sStart.Y : sStart.Y - height;
					}

					if( radiusX > width / 2 )
						radiusX = width / 2;

					if( radiusY > height / 2 )
						radiusY = height / 2;
						

					// draw a rectangle
					retVal = doc.CreateElement("svg:rect" ) as SVGElement;
					SVGRectElement rect = ( SVGRectElement )retVal;
					// Only x is given a namespace argument; the other attributes use the plain
					// overload.
					rect.SetAttribute( "x", rect.NamespaceURI, rectTop.ToString(CultureInfo.InvariantCulture) );
					rect.SetAttribute( "y", rectLeft.ToString(CultureInfo.InvariantCulture) );
					rect.SetAttribute( "width", width.ToString(CultureInfo.InvariantCulture) );
					rect.SetAttribute( "height", height.ToString(CultureInfo.InvariantCulture) );
					
					// set the attribute only if the radius greater than 0
					if( radiusX > 0 || radiusY > 0 )
					{
						rect.SetAttribute( "rx", radiusX.ToString(CultureInfo.InvariantCulture) );
						rect.SetAttribute( "ry", radiusY.ToString(CultureInfo.InvariantCulture) );
					}
					
					break;
				}//rect
				case Operator.Star:
				{
					Star star = canvas.Star;

					int nVertex = star.NumberOfVertexes;				//numner of points
					Double aAngle = (2*Math.PI)/nVertex;				// angle
					GraphicsPath vGp = new GraphicsPath(); 

					Double xo = 0, yo = 0;
					Double radius = Math.Sqrt(Math.Pow(sStart.X - sEnd.X, 2) + Math.Pow(sStart.Y - sEnd.Y, 2));
					float ind = canvas.Star.Indent;

					int dF = nVertex;
					if(ind<1) //To create a star (not a regular polygon)
					  dF = nVertex*2;

					PointF[] pP = new PointF[dF];//Verticies in the star
					if(radius > 0)
					  {
						Double aAlpha = Math.Asin((sEnd.Y-sStart.Y)/radius);
						if(sEnd.X < sStart.X) aAlpha = Math.PI - aAlpha;

						PointF P2 = PointF.Empty;
						int i = 0;
						while(i < dF)
						{
						  Double alpha = aAlpha + aAngle*((double)i/(double)(dF/nVertex));

						  xo = radius*Math.Cos(alpha);
						  yo = radius*Math.Sin(alpha);
						  pP[i] = new PointF((float)(int)(sStart.X + xo),(float)(int)(sStart.Y + yo));

						  //create the periferal points in the star
						  if(dF == nVertex*2)
						  {
							//Insert periferal point
							if(!P2.IsEmpty)
							  {
								PointF P = new PointF((P2.X+pP[i].X)/2,(P2.Y+pP[i].Y)/2);
								P = new PointF((float)(int)(sStart.X + ind*(P.X-sStart.X)),(float)(int)(sStart.Y + ind*(P.Y-sStart.Y)));
								pP[i-1] = P;
							  }
							P2 = pP[i];//remember last vertex

							//move first vertex to last periferal point
							if(i == (nVertex*2-2))
							  {
								PointF P = new PointF((pP[0].X+pP[i].X)/2,(pP[0].Y+pP[i].Y)/2);
								P = new PointF((float)(int)(sStart.X + ind*(P.X-sStart.X)),(float)(int)(sStart.Y + ind*(P.Y-sStart.Y)));
								pP[i+1] = P;
							  }
							//Insert periferal point end
						  }
						  //create the periferal points in the star end

						  i = i + dF/nVertex;
						}//while

						//Save points
						string pointsAttribute = string.Empty;
						for (int index = 0; index < pP.Length; index++)
						{
							PointF pCurr = pP[index];
							// Points are joined as "x,y" pairs separated by spaces. The numbers
							// come from ToString with the invariant culture.
							pointsAttribute = pointsAttribute + pCurr.X.ToString(CultureInfo.InvariantCulture) + "," + pCurr.Y.ToString(CultureInfo.InvariantCulture);
							if (index < (pP.Length - 1))
							{
								pointsAttribute = pointsAttribute + " ";
							}
						}// after now all ponts

						// create the svg element
						retVal = doc.CreateElement("svg:polygon") as SVGElement;
						SVGPolygonElement polyElem = ( SVGPolygonElement )retVal;

						polyElem.SetAttribute( "points", pointsAttribute);	// set points
						polyElem.SetAttribute( "fill", "#000000");			// set Fill
					  }//if
					else
					  { return null; }
					break;

				}//Star

				// create a straight line
				case Operator.Line:
				{
					retVal = doc.CreateElement("svg:line") as SVGElement;
					SVGLineElement lineElem = ( SVGLineElement )retVal;
					lineElem.SetAttribute( "x1", sStart.X.ToString(CultureInfo.InvariantCulture) );
					lineElem.SetAttribute( "y1", sStart.Y.ToString(CultureInfo.InvariantCulture) );
					lineElem.SetAttribute( "x2", sEnd.X.ToString(CultureInfo.InvariantCulture) );
					lineElem.SetAttribute( "y2", sEnd.Y.ToString(CultureInfo.InvariantCulture) );
					break;
				}
				// insert an image
				case Operator.Image:
				{
					retVal = null;
					Form frm = canvas.FindForm();
					_dlg.Filter		= StringTable.GetLiteral(13800);
					_dlg.Title		= StringTable.GetLiteral(13918);
					if(_dlg.ShowDialog( frm )==DialogResult.OK)
					{
						string fName = _dlg.FileName;
						if( File.Exists( fName ) )
						{
							retVal = ( SVGImageElement )doc.CreateElement( "svg:image" );
							SVGImageElement img = ( SVGImageElement )retVal;
							img.SetAttribute( "x", rectTop.ToString(CultureInfo.InvariantCulture) );
							img.SetAttribute( "y", rectLeft.ToString(CultureInfo.InvariantCulture) );
							img.SetAttribute( "width", width.ToString(CultureInfo.InvariantCulture) );
							img.SetAttribute( "height", height.ToString(CultureInfo.InvariantCulture) );
							img.SetAttribute( "href", SVGDocument.XlinkNamespaceUri, fName.ToString() ); 
						}//yep, it is a valid file
					}
					break;
				}

				case Operator.Shape:
				{
					// create the svg shape
					if( !( width < 1 && height < 1 ) )
					{
						retVal = ( SVGElement )doc.CreateElement( "svg:path" );

						// load the path
						if(canvas.ActivePathElement != null)
						{
							rectTop = sStart.X;
							rectLeft = sStart.Y;
							rectBottom = sEnd.X;
							rectRight = sEnd.Y;

							width = (float)(rectBottom - rectTop);
							height = (float)(rectRight - rectLeft);

							GraphicsPath Test = ((IPathElement)canvas.ActivePathElement).GPath.Clone() as GraphicsPath;		
					
							RectangleF Callinfo = EldaLix.SVG.DocumentStructure.SVGGElement.ComputeGPathBoundingBox(Test);

							using(Matrix MatrixRect = new Matrix())
							{
								MatrixRect.Translate(rectTop - Callinfo.X, rectLeft - Callinfo.Y);
								MatrixRect.Translate((float)Callinfo.X, (float)Callinfo.Y);
								MatrixRect.Scale((float)width / (float)Callinfo.Width, (float)height / (float)Callinfo.Height);
								MatrixRect.Translate(-(float)Callinfo.X, -(float)Callinfo.Y);

								retVal.SetAttribute( "d", canvas.ActivePathElement.GetAttribute( "d" ) );		
						
								// The original d is copied and the fit goes into a transform
								// attribute. An identity matrix adds no transform.
								if(!MatrixRect.IsIdentity)
								  {
									string mSVG = new SVGMatrix(MatrixRect).ToString();
									retVal.SetAttribute("transform", mSVG);
								  }
							}
							Test.Dispose();
						}
					}
					break;					
				}

				case Operator.Pie:
				case Operator.Arc:
				{
					if( !this._rect.IsEmpty )
					{
						// first setup the proper value
						retVal = doc.CreateElement( "svg:path" ) as SVGElement;
						SVGElement el = retVal;

						// setup the start and end points based on the rect
						PointF center = new PointF(_rect.X + _rect.Width/2, _rect.Y + _rect.Height/2);
						// The final mouse point is converted here, because the stored first-phase
						// end point is already in transformed space.
						PointF endPointScaled = this.canvas.PointClientToView( endPoint );
						endPoint = _pieEndPoint;
						float start2 = _pieStart;
						float end = _pieEnd;

						// reset the end angle
						if( end > 360 )
							end -= 360;

						float rX = _rect.Width / 2;
						float rY = _rect.Height / 2;

						// this is the starting point
						float xS = center.X;
						float yS = center.Y;

						// The large-arc flag is set for sweeps over 180 degrees, or when the end
						// angle has wrapped below the start.
						string largeArc = ( end - start2 > 180 || end < start2 ) ? "1 " : "0 ";

						// now calculate the points where the arc terminates
						PointF pStart = this.CalculateIntercepts( this._rect, center, endPoint );
						float sx = pStart.X;
						float sy = pStart.Y;

						// The rays are cut at the ellipse edge so that the arc endpoints lie on
						// the shape.
						PointF pEnd = this.CalculateIntercepts( this._rect, center, endPointScaled );
						float ex = pEnd.X;
						float ey = pEnd.Y;

						string message = "M" + xS.ToString(CultureInfo.InvariantCulture) + "," + yS.ToString(CultureInfo.InvariantCulture) + 
										" L" + sx.ToString(CultureInfo.InvariantCulture) + "," + sy.ToString(CultureInfo.InvariantCulture) + 
										" A" + rX.ToString(CultureInfo.InvariantCulture) + "," + rY.ToString(CultureInfo.InvariantCulture) + " 0 " + 
										largeArc + StringTable.GetLiteral(13942) + 
										ex.ToString(CultureInfo.InvariantCulture) + "," + ey.ToString(CultureInfo.InvariantCulture) + StringTable.GetLiteral(2984); 
						if ( op == Operator.Arc )
						{
							message = "M" + sx.ToString(CultureInfo.InvariantCulture) + "," + sy.ToString(CultureInfo.InvariantCulture) + 
										" A" + rX.ToString(CultureInfo.InvariantCulture) + "," + rY.ToString(CultureInfo.InvariantCulture) + " 0 " + 
										largeArc + StringTable.GetLiteral(13942) + 
										ex.ToString(CultureInfo.InvariantCulture) + "," + ey.ToString(CultureInfo.InvariantCulture); 
						}
						el.SetAttribute( "d", message ); 

						// reset the rectangle
						this._rect = System.Drawing.RectangleF.Empty;
					}
					break;
				}
			}//switch over the options
			doc.SetRecording(wasVerif);
			return retVal as IPathProvider;
		}
		
		private string DrawPath( GraphicsPath gp )
		{
			string retVal = string.Empty;
			StringBuilder fillBlack = new StringBuilder();

			// for all the points, get the paths and point triples
			for( int i=0; i<gp.PointCount; i++ )
			{
				// get the point and the point type
				PointF pt = gp.PathPoints[i];
				byte bits = gp.PathTypes[i];

				byte masked = bits;

				// These are raw GDI+ PathTypes bytes: 0 start, 1 line, 3 Bezier, plus the 128
				// close flag. Masked values are matched exactly.
				switch( masked )
				{
					case 2:
					{
						//do nothing since a draw has already been initiated
						break;
					}

					case 130:
					{
						continue;
					}

					case 0:
					{
						// a move point
						retVal += StringTable.GetLiteral(7708);
						retVal += pt.X.ToString(CultureInfo.InvariantCulture) + 
								  "," +pt.Y.ToString(CultureInfo.InvariantCulture)+",";
						break;
					}
					
					case 1:
					{
						// a line point
						retVal += StringTable.GetLiteral(7716);
						retVal += pt.X.ToString(CultureInfo.InvariantCulture) + 
									"," +pt.Y.ToString(CultureInfo.InvariantCulture)+",";
						break;
					}

					case 3:
					{
						retVal += StringTable.GetLiteral(7724);
						PointF p;
						// A Bezier segment takes three points, so i jumps past them; the Min guard
						// stops it running past the end of the array.
						for (int index=i;index<=System.Math.Min(i+2, gp.PathPoints.Length-1);index += 1)
						{
							p = gp.PathPoints[index];
							retVal += p.X.ToString(CultureInfo.InvariantCulture) + "," + p.Y.ToString(CultureInfo.InvariantCulture)+",";
							if (gp.PathTypes[index] == 131) {
								retVal += StringTable.GetLiteral(2984);
							}
						}
						
						i = System.Math.Min(i+2, gp.PathPoints.Length-1);
						break;
					}

					case 128:
					{
						retVal += StringTable.GetLiteral(2984);
						break;
					}
					case 129:
					{
						// a line point
						retVal += StringTable.GetLiteral(7716);
						retVal += pt.X.ToString(CultureInfo.InvariantCulture) + 
									"," + pt.Y.ToString(CultureInfo.InvariantCulture) + ",";
						retVal += StringTable.GetLiteral(2984);
						break;
					}

					case 131:
					{
						retVal += StringTable.GetLiteral(7724);
						for (int index=i;index<=System.Math.Min(i+2, gp.PathPoints.Length-1);index += 1)
						{
							PointF pt2 = gp.PathPoints[index];
							retVal += pt2.X.ToString(CultureInfo.InvariantCulture) + "," + pt2.Y.ToString(CultureInfo.InvariantCulture) + ",";
						}
						retVal += StringTable.GetLiteral(2984);
						i = System.Math.Min(i+2, gp.PathPoints.Length-1);
						break;
					}
				}//switch
			}//for

			return retVal;
		}
		
		/// <summary>
		/// Calculates the terminal point of an arc or pie. It is based
		/// on calculating the interception for an ellipse. 
		/// </summary>
		/// <remarks>This function can also be
		/// used to determine termination points for a circle or ellipse.
		/// Usage : need to put a bounding rect which is the bounding
		/// rect for the circle or ellipse, also the center of the bounding
		/// rect, and lastly a user-defined point which is the point past
		/// the bounding rectangle which will be linked to intercept the
		/// ellipse. </remarks>
		/// <param name="rect">bounding box with an area </param>
		/// <param name="center">center of the bounding rect </param>
		/// <param name="userDefPoint">the point the line will intercept at</param>
		/// <returns>point with the information on the end point on the bounding rectangle</returns>
		private PointF CalculateIntercepts( RectangleF rect, PointF center, PointF userDefPoint )
		{
			// make sure the distances are not equal on x

			if( userDefPoint.X != center.X )
			{
				// This is the slope of the ray from the centre.
				float m = ( userDefPoint.Y - center.Y ) / ( userDefPoint.X - center.X );
				float b = center.Y - m * center.X;

				// calculate x and y
				float xc = rect.X + rect.Width/2;
				float yc = rect.Y + rect.Height/2;

				float rx = rect.Width/2;
				float ry = rect.Height/2;

				// setup the quadratic expression
				float a = 1/( rx * rx ) + ( m * m ) / ( ry * ry );
				float b1 = 2 * m * ( b - yc ) / ( ry * ry ) - 2 * xc / ( rx * rx );
				float c = xc * xc / ( rx * rx ) + ( b - yc ) * ( b - yc ) / ( ry * ry ) - 1;

				float retPoint1 = ( float ) ( ( Math.Sqrt( b1 * b1 - 4 * a * c ) - b1 ) / ( 2 * a ) );
				float retPoint2 = ( float ) ( ( -Math.Sqrt( b1 * b1 - 4 * a * c ) - b1 ) / ( 2 * a ) );

				float correctPt = retPoint1;

				// The root is picked on the same side of the centre as the user point; the larger
				// root is used when the point is to the right.
				if( userDefPoint.X < center.X )
				{
					// substitute into the equation
					correctPt = retPoint2;
				}

				float y = m * correctPt + b;

				return new PointF( correctPt, y );
			}

			// a vertical ray meets the ellipse at its top or bottom
			return new PointF( center.X, userDefPoint.Y < center.Y ? rect.Top : rect.Bottom );
		}
	}
}
