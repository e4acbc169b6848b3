/*
 * Pushes the control's current stroke, font and arrow-marker settings onto the document's selected
 * elements as style attributes, and rewrites element coordinates or transform attributes when a
 * GDI+ matrix is applied. Each apply method saves the document's recording state, sets recording
 * on (or to the caller's choice), writes every attribute through ApplyElementStyle, which forwards
 * to SVGElement.SetStyleAttribute, then restores the saved state and commits the recorded undo
 * entries. CreateOperatorForElement picks the editing tool for text, text block or viewport
 * elements, building and styling an unrecorded text block first when a container has none.
 * Selection uses IsHitOnPath, which accepts points inside a path or on its stroked outline.
 */
#region Using Directives

using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

using EldaLix.SVG;
using EldaLix.SVG.BasicShapes;
using EldaLix.SVG.ClipAndMask;
using EldaLix.SVG.DataType;
using EldaLix.SVG.Document;
using EldaLix.SVG.Interface;
using EldaLix.SVG.Paint;
using EldaLix.SVG.Text;

using StringTable = Resources2.StringTable;

#endregion

namespace EldaLix.Forms
{
	/// <summary>
	/// A subclass of ScrollableControl inside namespace 
	/// EldaLix.Forms for working with an SVGDocument.
	/// </summary>
	public partial class VectorControl : ScrollableControl
	{
		#region OnXXX Event Methods

		/// <summary>
		/// Raises the guide-changed event with empty arguments; the null check skips the call when
		/// no handler is attached.
		/// </summary>
		protected virtual void OnOperatorChanged()
		{
			if (guideChangedHandler != null)
			{
				guideChangedHandler(this, EventArgs.Empty);
			}
		}

		#endregion

		#region Methods
		#region Internal Methods

		/// <summary>
		/// An index below zero or at or past HandlePoints.Length returns PointF.Empty instead of
		/// throwing, so index -1 and a real handle at (0,0) give the same result.
		/// </summary>
		internal PointF GetAnchorPoint ( int index )
		{
			if ( index < 0 || index >= HandlePoints.Length )
			{
				return PointF.Empty;
			}
			else
			{
				return HandlePoints[index];
			}
		}
		#endregion
		#region Private Methods

		/// <summary>
		/// Writes the stroke color, opacity, width and dash list from strokeStyle to every selected
		/// element with recording forced on, then restores recording, commits undo records and
		/// repaints the selection.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ApplyStroke()
		{
			// With an empty selection nothing is touched, so recording state stays as it was and
			// no undo records are committed.
			if (svgDocument.GetSelection().Count == 0)
			{
				return;
			}
			
			// Saved so that the forced true below can be undone at the end and the caller's
			// recording state survives.
			bool lastTracked = svgDocument.IsRecording();
			svgDocument.SetRecording(true);
			
			// Invariant culture keeps '.' as the decimal mark whatever the user's locale, so an
			// opacity of 0.5 is never written as "0,5".
			string colorString = ColorFormatting.ColorFormatter.ToPaintString(strokeStyle.Color).ToLower();
			string opacityString = strokeStyle.Opacity.ToString(CultureInfo.InvariantCulture);
			string widthString = strokeStyle.Width.ToString(CultureInfo.InvariantCulture);

			StringBuilder sb = new StringBuilder();
			// Each dash value is followed by the separator literal, so the built list ends with a
			// separator; a null or empty pattern leaves the builder empty.
			if ( !(strokeStyle.DashPattern == null) && strokeStyle.DashPattern.Length > 0 )
			{
				for ( int i = 0; i < strokeStyle.DashPattern.Length; ++i )
				{
					sb.Append(strokeStyle.DashPattern[i].ToString(CultureInfo.InvariantCulture) + StringTable.GetLiteral(24));
				}
			}
			// The same property-name list is handed to every SetStyleAttribute call below; how it
			// is used is decided inside that method.
			ArrayList ownerGraphicProperties = new ArrayList(new string[]{StringTable.GetLiteral(2682),
																			StringTable.GetLiteral(2694),
																			StringTable.GetLiteral(2704),
																			StringTable.GetLiteral(2722),
																			StringTable.GetLiteral(2738),
																			StringTable.GetLiteral(1004),
																			StringTable.GetLiteral(2750),
																			StringTable.GetLiteral(906),
																			StringTable.GetLiteral(1670),
																			StringTable.GetLiteral(2768),
																			StringTable.GetLiteral(2494)});

			for ( int index = 0; index < svgDocument.GetSelection().Count; ++index )
			{
				SVGElement element = svgDocument.GetSelection()[index];
				
				ApplyElementStyle( element, StringTable.GetLiteral(2806), StringTable.GetLiteral(1544), colorString, ownerGraphicProperties, null );
				ApplyElementStyle( element, StringTable.GetLiteral(2800), StringTable.GetLiteral(1624), opacityString, ownerGraphicProperties, null );
				ApplyElementStyle( element, StringTable.GetLiteral(2800), StringTable.GetLiteral(1596), widthString, ownerGraphicProperties, null );
				// When there are no dashes the value written is the same literal that is passed as
				// the tag argument, not an empty string.
				ApplyElementStyle( element, StringTable.GetLiteral(2788), StringTable.GetLiteral(1560), sb.Length == 0 ? StringTable.GetLiteral(2788) : sb.ToString(), ownerGraphicProperties, null );
			}

			// Recording is restored before the commit, and the selection is invalidated last so
			// the repaint sees the new attributes.
			svgDocument.SetRecording(lastTracked);
			svgDocument.CommitUndoRecords();
			InvalidateSelection();
			
		}

		/// <summary>
		/// Applies the text style of this instance
		/// to each selected element.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ApplyTextStyleToAll()
		{
			ApplyTextStyle(svgDocument.GetSelection(), true);
		}

		/// <summary>
		/// Applies the text style of this instance
		/// to each graphic element.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ApplyTextStyle ( SVGElementCollection graphicElements, bool trackDocument )
		{
			// A null or empty collection returns before the recording state is saved or changed.
			if (graphicElements == null || graphicElements.Count == 0)
			{
				return;
			}
			
			bool lastTracked = svgDocument.IsRecording();
			// CreateOperatorForElement passes false here while styling a text block that is not
			// yet attached, so those writes are neither recorded nor committed.
			svgDocument.SetRecording(trackDocument);
			
			string fontFamilyName = fontStyle.FontName;
			string fontSizeValue = fontStyle.Size.ToString(CultureInfo.InvariantCulture);
			// Bold, italic and underline each choose between two literals; the off state of all
			// three uses the same literal.
			string fontWeightValue = fontStyle.Bold ? StringTable.GetLiteral(1964) : StringTable.GetLiteral(1948);
			string fontFontStyleValue = fontStyle.Italic ? StringTable.GetLiteral(2000) : StringTable.GetLiteral(1948);
			string fontTextDecorationValue = fontStyle.Underline ? StringTable.GetLiteral(2050) : StringTable.GetLiteral(1948);

			bool versionsChanged = false;
			InvalidateSelection();
			
			ArrayList ownerGraphicProperties = new ArrayList(new string[]{StringTable.GetLiteral(2738), 
																				StringTable.GetLiteral(2820), 
																				StringTable.GetLiteral(2694), 
																				StringTable.GetLiteral(1670),
																				StringTable.GetLiteral(2722),
																				StringTable.GetLiteral(2682),
																				StringTable.GetLiteral(2750), 
																				StringTable.GetLiteral(906), 
																				StringTable.GetLiteral(1656), 
																				StringTable.GetLiteral(2768), 
																				StringTable.GetLiteral(2704),
																				StringTable.GetLiteral(2494)});
			// The control's Graphics is passed to every SetStyleAttribute call for text and is
			// disposed when the block ends.
			using ( Graphics g = this.CreateGraphics() )
			{
				using ( GraphicsPath gp = new GraphicsPath() )
				{
					for ( int index = 0; index < graphicElements.Count; ++index )
					{
						bool elementChanged = false;
						SVGElement element = graphicElements[index];

						// Each call reports whether the element changed; the ternary keeps
						// elementChanged true once set, so results true, false, false, false,
						// false still leave it true.
						elementChanged = ApplyElementStyle( element, String.Empty, StringTable.GetLiteral(1874), fontFamilyName, ownerGraphicProperties, g ) ? true : elementChanged;
						elementChanged = ApplyElementStyle( element, StringTable.GetLiteral(2842), StringTable.GetLiteral(1900), fontSizeValue, ownerGraphicProperties, g ) ? true : elementChanged;
						elementChanged = ApplyElementStyle( element, StringTable.GetLiteral(1948), StringTable.GetLiteral(1922), fontWeightValue, ownerGraphicProperties, g ) ? true : elementChanged;
						elementChanged = ApplyElementStyle( element, StringTable.GetLiteral(1948), StringTable.GetLiteral(1976), fontFontStyleValue, ownerGraphicProperties, g ) ? true : elementChanged;
						elementChanged = ApplyElementStyle( element, StringTable.GetLiteral(1948), StringTable.GetLiteral(2016), fontTextDecorationValue, ownerGraphicProperties, g ) ? true : elementChanged;
						
						// Accumulates across elements the same way, so one changed element is
						// enough to trigger the refresh below.
						versionsChanged = ( versionsChanged ) ? true : elementChanged;
					}

					if ( versionsChanged )
					{
						// The outline refresh and hit flag are set only for tracked edits; an
						// untracked text-block styling pass skips them.
						if ( trackDocument )
						{
							HasHitElement = true;
							RefreshOutline();
							InvalidateSelection();
						}
					}
				}
			}

			svgDocument.SetRecording(lastTracked);
			// Commits only when tracking, matching the recording value chosen at the start of the
			// method.
			if (trackDocument)
			{
				svgDocument.CommitUndoRecords();
			}

		}

		/// <summary>
		/// Returns SetStyleAttribute's result, which callers treat as "element changed"; g is null
		/// for stroke and arrow changes and a live Graphics for text changes.
		/// </summary>
		internal bool ApplyElementStyle ( SVGElement element, string tagName, string attributeName, string attributeValue, ArrayList ownerGraphicProperties, Graphics g )
		{
			return SVGElement.SetStyleAttribute( element, tagName, attributeName, attributeValue, ownerGraphicProperties, g );
		}
		
		/// <summary>
		/// Replaces the whole document with a new one of the given size and clears the stored
		/// title.
		/// </summary>
		internal void ResetDocumentSize ( SVGLength documentWidth, SVGLength documentHeight )
		{
			SetDocument( SVGDocument.CreateDocumentWithSize( documentWidth, documentHeight ) );
			documentTitle = String.Empty;
		}

		/// <summary>
		/// Same as CreateOperatorForElement without a view point, so it returns null for elements
		/// that get no editor.
		/// </summary>
		internal ConnectionTools.ShapeToolBase GetOperatorForElement ( SVGTransformableElement element )
		{
			return CreateOperatorForElement( element, null );
		}
		
		/// <summary>
		/// Shows an editor on the SVGTransformableElement, such as the SVGTextElement,
		/// and an editor for viewport elements and the SVGTextBlockElement.
		/// </summary>
		/// <remarks>
		/// This implementation uses a TextEditTool for the SVGTextElement, and uses a TextEditBehavior for the
		/// SVGTextBlockElement.
		/// </remarks>
		internal ConnectionTools.ShapeToolBase CreateOperatorForElement ( SVGTransformableElement element, PointF? viewPoint )
		{
			// dispose any outstanding editing involved
			if ( ActiveTool != null && ( element is SVGTextElement || element is ViewportElements.IViewportElement || element is SVGTextBlockElement ) )
			{
				// The current tool is disposed only when a new editor will be created; for other
				// element types the active tool is left untouched.
				ActiveTool.Dispose();
			}

			// determine which type of element this is
			if ( element is SVGTextElement )
			{
				// Plain text elements get a TextEditTool and switch the control to the Text
				// operator.
				ActiveTool = new Modes.TextEditTool( this, (element as SVGTextElement) );
				CurrentOperator = Operator.Text;
				return ActiveTool;
			}

			// now if this is a container, look for a text block child
			if ( ( element is ViewportElements.IViewportElement || element is SVGTextBlockElement ) )
			{
				// A text block element is edited directly; a viewport container is searched and
				// the first text block child found is used.
				SVGTextBlockElement textBlock = ( element as SVGTextBlockElement );
				if ( textBlock == null )
				{
					foreach ( SVGElement childElement in element.ChildElements )
					{
						if ( childElement is SVGTextBlockElement )
						{
							textBlock = ( childElement as SVGTextBlockElement );
							break;
						}
					}
				}

				// text block not found, create one in the helper document
				if ( textBlock == null )
				{
					// Recording is switched off so that creating and styling the new block adds no
					// undo entries of its own.
					SVGDocument helperDocument = svgDocument;
					bool lastTracked = helperDocument.IsRecording();
					helperDocument.SetRecording(false);

					textBlock = element.CreateTextBlock();
					SVGElementCollection elements = new SVGElementCollection( new SVGElement[]{textBlock} );
					// Styling with trackDocument false gives the new block the control's current
					// styles without committing anything.
					ApplyStyle( elements, false );
					ApplyTextStyle( elements, false );

					// Recording is switched on only for attaching the text block, so undoing
					// removes it as one step; the earlier recording state is restored
					// afterwards.
					helperDocument.SetRecording(true);
					element.AppendTextBlock(textBlock);
					helperDocument.CommitUndoRecords();
					helperDocument.SetRecording(lastTracked);
				}
				// Captured before CurrentOperator becomes TextBlock, so the behavior receives the
				// operator that was active when editing began.
				Operator editedOperator = CurrentOperator;

				// The container (or the text block itself) becomes the selection before the
				// editing behavior is created.
				SelectElement( element as global::Drawing.IPathProvider );
				ActiveTool = new SvgTextEditing2.TextEditBehavior( this, textBlock, editedOperator, viewPoint );
				CurrentOperator = Operator.TextBlock;

				return ActiveTool;
			}
			// Elements that are neither text, text block nor viewport get no editor.
			return null;
		}
		
		/// <summary>
		/// Enter operation mode Operator.Transform
		/// </summary>
		internal void ActivateTransformOperator()
		{
			// Disposes any running tool, marks an element as hit and refreshes the outline before
			// switching to Transform.
			if ( ActiveTool != null )
			{
				ActiveTool.Dispose();
			}
			HasHitElement = true;
			RefreshOutline();

			this.CurrentOperator = Operator.Transform;
		} 
		
		/// <summary>
		/// Applies the start arrow marker to the selected SVGElement's.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ApplyStartArrow()
		{
			// With no selection the method returns before changing recording or creating any
			// marker.
			if (svgDocument.GetSelection().Count == 0)
			{
				return;
			}
			bool lastTracked = svgDocument.IsRecording();
			svgDocument.SetRecording(true);

			// If startArrow is null both strings stay empty, and the loop below writes an empty
			// value to each selected element.
			string markerId = String.Empty;
			string strokeValue = String.Empty;
			if ( !(startArrow == null) )
			{
				markerId = startArrow.Element().GetAttribute(StringTable.GetLiteral(898));
				// The property value wraps the marker's own id attribute between two literals so
				// it refers to the marker by id.
				strokeValue = StringTable.GetLiteral(1780) + markerId + StringTable.GetLiteral(762);
			}

			ArrayList ownerGraphicProperties = new ArrayList(new string[]{StringTable.GetLiteral(1670),
																			StringTable.GetLiteral(2768),
																			StringTable.GetLiteral(906),
																			StringTable.GetLiteral(2494)});
			bool versionsChanged = false;
			  
			if ( strokeValue.Length > 0 )
			{
				// Looks up a marker with that id first; only when none exists is the arrow's
				// element appended to defs and given the id, so repeated applications reuse one
				// marker.
				SVGMarkerElement svgMarker = svgDocument.SelectElementById( markerId, new string[]{StringTable.GetLiteral(1736)} ) as SVGMarkerElement;
				if ( svgMarker == null && !( startArrow == null ) && startArrow.Element() is SVGMarkerElement )
				{
					svgMarker = svgDocument.AppendToDefs( startArrow.Element() as SVGElement ) as SVGMarkerElement;
					svgMarker.WriteAttribute( StringTable.GetLiteral(898), markerId );
				}
			}

			for ( int index = 0; index < svgDocument.GetSelection().Count; ++index )
			{
				SVGElement element = svgDocument.GetSelection()[index];
				
				// Writes the start-marker property on each selected element with the shorter
				// property-name list built above.
				versionsChanged = ApplyElementStyle( element, String.Empty, StringTable.GetLiteral(1752), strokeValue, ownerGraphicProperties, null ) ? true : versionsChanged;
			}
			svgDocument.CommitUndoRecords();
			svgDocument.SetRecording(lastTracked);
			InvalidateSelection();

			ownerGraphicProperties.Clear();
		}
		
		/// <summary>
		/// Applies the end arrow marker to the selected SVGElement's.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ApplyEndArrow()
		{
			if (svgDocument.GetSelection().Count == 0)
			{
				return;
			}
			bool lastTracked = svgDocument.IsRecording();
			svgDocument.SetRecording(true);

			string markerId = String.Empty;
			string strokeValue = String.Empty;
			if ( !(endArrow == null) )
			{
				// Unlike the start arrow, the id gets the literal 1794 prepended, so an end marker
				// made from the same source element as a start marker ends up with a different id.
				markerId = StringTable.GetLiteral(1794) + endArrow.Element().GetAttribute(StringTable.GetLiteral(898));
				strokeValue = StringTable.GetLiteral(1780) + markerId + StringTable.GetLiteral(762);
			}

			ArrayList ownerGraphicProperties = new ArrayList(new string[]{StringTable.GetLiteral(1670),
																			StringTable.GetLiteral(2768),
																			StringTable.GetLiteral(906),
																			StringTable.GetLiteral(2494)});
			bool versionsChanged = false;
			  
			if ( strokeValue.Length > 0 )
			{
				SVGMarkerElement svgMarker = svgDocument.SelectElementById( markerId, new string[]{StringTable.GetLiteral(1736)} ) as SVGMarkerElement;
				if ( svgMarker == null && !( endArrow == null ) && endArrow.Element() is SVGMarkerElement )
				{
					svgMarker = svgDocument.AppendToDefs( endArrow.Element() as SVGElement ) as SVGMarkerElement;

					// Recording is switched off while the appended marker's children are adjusted
					// and switched back on before the selection is styled, so only the style
					// changes are recorded.
					svgDocument.SetRecording(false);
					for ( int index = 0; index < svgMarker.ChildElements.Count; ++index )
					{
						SVGElement child = svgMarker.ChildElements[index];
						// Null children are skipped; every other child gets literal 2850 prepended
						// to its existing attribute value.
						if ( !( child == null ) )
						{
							string correctedMarkerId = child.GetAttribute(StringTable.GetLiteral(1522));
							correctedMarkerId = StringTable.GetLiteral(2850) + correctedMarkerId;
							child.WriteAttribute( StringTable.GetLiteral(1522), correctedMarkerId );
						}
					}
					svgMarker.WriteAttribute( StringTable.GetLiteral(898), markerId );
					svgDocument.SetRecording(true);
				}
			}

			for ( int index = 0; index < svgDocument.GetSelection().Count; ++index )
			{
				SVGElement element = svgDocument.GetSelection()[index];
				
				versionsChanged = ApplyElementStyle( element, String.Empty, StringTable.GetLiteral(1850), strokeValue, ownerGraphicProperties, null ) ? true : versionsChanged;
			}
			svgDocument.CommitUndoRecords();
			svgDocument.SetRecording(lastTracked);
			InvalidateSelection();
		}

		
		/// <summary>
		/// Lines and polylines have their coordinates transformed and attribute 1522 cleared,
		/// returning false; any other element keeps its geometry and receives the matrix as a
		/// string, returning true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool TransformElementGeometry ( SVGStyleable styleable, Matrix matrix )
		{
			if ( styleable is SVGLineElement )
			{
				SVGLineElement line = ( styleable as SVGLineElement );
				float x1 = line.X1.Value;
				float y1 = line.Y1.Value;
				float x2 = line.X2.Value;
				float y2 = line.Y2.Value;

				// For example, a line from (0,0) to (10,0) under a matrix scaling x by 2 and
				// translating by (5,5) is rewritten as (5,5) to (25,5).
				PointF[] ps = new PointF[]{new PointF(x1,y1), new PointF(x2,y2)};
				matrix.TransformPoints(ps);

				line.WriteAttribute( StringTable.GetLiteral(2298), ps[0].X.ToString(CultureInfo.InvariantCulture) );
				line.WriteAttribute( StringTable.GetLiteral(2306), ps[0].Y.ToString(CultureInfo.InvariantCulture) );
				line.WriteAttribute( StringTable.GetLiteral(2314), ps[1].X.ToString(CultureInfo.InvariantCulture) );
				line.WriteAttribute( StringTable.GetLiteral(2322), ps[1].Y.ToString(CultureInfo.InvariantCulture) );
				line.WriteAttribute( StringTable.GetLiteral(1522), String.Empty );
				return false;
			}
			else if ( styleable is SVGPolylineElement )
			{
				SVGPolylineElement polyline = ( styleable as SVGPolylineElement );
				PointF[] ps = polyline.Points.GetGDIPoints();
				// A polyline without points gets no attribute writes and still returns false.
				if ( ps.Length > 0 )
				{
					matrix.TransformPoints(ps);

					StringBuilder sb = new StringBuilder(100);
					for ( int i = 0; i < ps.Length; ++i )
					{
						// Each coordinate is followed by the separator literal, so the points list
						// ends with a separator.
						sb.Append( ps[i].X.ToString(CultureInfo.InvariantCulture) + StringTable.GetLiteral(24) + ps[i].Y.ToString(CultureInfo.InvariantCulture) + StringTable.GetLiteral(24) );
					}
		
					styleable.WriteAttribute( StringTable.GetLiteral(2896), sb.ToString() );
					styleable.WriteAttribute( StringTable.GetLiteral(1522), String.Empty );
					
					sb.Remove(0, sb.Length);
				}
				return false;
			}
			else
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(StringTable.GetLiteral(834));
				// Matrix.Elements holds m11, m12, m21, m22, dx, dy in that order; the first five
				// are each followed by literal 72 and the last by literal 762.
				sb.Append(matrix.Elements[0].ToString(CultureInfo.InvariantCulture) + StringTable.GetLiteral(72));
				sb.Append(matrix.Elements[1].ToString(CultureInfo.InvariantCulture) + StringTable.GetLiteral(72));
				sb.Append(matrix.Elements[2].ToString(CultureInfo.InvariantCulture) + StringTable.GetLiteral(72));
				sb.Append(matrix.Elements[3].ToString(CultureInfo.InvariantCulture) + StringTable.GetLiteral(72));
				sb.Append(matrix.Elements[4].ToString(CultureInfo.InvariantCulture) + StringTable.GetLiteral(72));
				sb.Append(matrix.Elements[5].ToString(CultureInfo.InvariantCulture) + StringTable.GetLiteral(762));

				styleable.WriteAttribute( StringTable.GetLiteral(1522), sb.ToString() );	
				sb.Remove(0, sb.Length);
				return true;
			} 
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void TransformElement ( SVGTransformableElement element, Matrix gdiTransformToApplyAtViewport )
		{
			// Connection elements are returned from unchanged, so applying a transform leaves them
			// as they are.
			if ( element is SVGConnectionElement )
			{
				return;
			}
			// With MatrixOrder.Append the final matrix maps a point through the GetElementMatrix
			// result, then the given transform, then the inverse of that element matrix, then the
			// object's own final matrix; when GetElementMatrix is identity and the object has no
			// transform, the result equals the given matrix.
			using ( Matrix objectToPictureTransform = element.Transform.FinalMatrix.GetGDIMatrix() )
			{
				using ( Matrix pictureToParentViewportTransform = GetElementMatrix(element) )
				{
					using ( Matrix viewportToPictureTransform = GetElementMatrix(element) )
					{
						viewportToPictureTransform.Invert();

						pictureToParentViewportTransform.Multiply( gdiTransformToApplyAtViewport, MatrixOrder.Append );
						pictureToParentViewportTransform.Multiply( viewportToPictureTransform, MatrixOrder.Append );
						pictureToParentViewportTransform.Multiply( objectToPictureTransform, MatrixOrder.Append );

						TransformElementGeometry( element, pictureToParentViewportTransform );
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SelectElementAt ( Point point )
		{
			// The selection collection is kept so it can be cleared in place below when the click
			// misses it.
			SVGElementCollection transformableElements = svgDocument.GetSelection();
			if ( transformableElements.Count > 0 )
			{
				// keep the current selection if its outline contains the point
				using ( GraphicsPath hitPath = outlinePath.Clone() as GraphicsPath )
				{
					// The stored outline is cloned so transforming it into view coordinates with
					// ViewMatrix leaves outlinePath unchanged.
					hitPath.Transform(ViewMatrix);
					if ( IsHitOnPath(hitPath, point) )
					{
						return;
					}
				}
			}

			// get top most element
			transformableElements.Clear();
			// After clearing, the element at the point is selected; if none is found the selection
			// stays empty.
			SVGTransformableElement element = GetElementAtLocation( point, false );
			if ( element != null )
			{
				svgDocument.SetSelection(element);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string FormatPoints ( PointF[] points )
		{
			// Each point is emitted as separator, x, separator, y, so with separator S the points
			// (1,2) and (3,4) give "S1S2S3S4", starting with a separator.
			StringBuilder sb = new StringBuilder(100);
			for ( int i = 0; i < points.Length; ++i )
			{
				sb.Append( StringTable.GetLiteral(24) + points[i].X.ToString(CultureInfo.InvariantCulture) + StringTable.GetLiteral(24) + points[i].Y.ToString(CultureInfo.InvariantCulture) );
			}
			return sb.ToString();
		}
		#endregion
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsHitOnPath ( GraphicsPath path, Point point )
		{
			bool isVisible = false;
			// The pen's width, PenWidth, sets the tolerance for outline hits; its color does not
			// affect the test.
			using ( Pen pen = new Pen(Color.Blue, PenWidth ) )
			{
				// test point
				isVisible = path.IsVisible(point);

				// test the outline of the path
				if ( !isVisible )
				{
					// The outline test runs only when the interior test fails, so a point near a
					// stroke within the pen width still counts as a hit.
					isVisible = path.IsOutlineVisible(point, pen);
				}
			}
			return isVisible;
		}
		#endregion
	}
}
