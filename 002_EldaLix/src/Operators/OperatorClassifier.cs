/*
 * Groups Operator values into categories through static predicates, each true only for the members
 * it lists. Categories overlap: Pie and Arc count as shapes and also satisfy IsPieOrArc, so
 * callers testing several predicates must choose the order.
 */
namespace Operators {
	using EldaLix.Forms;
	internal class OperatorClassifier {
		/// <summary>
		/// Listed cases fall through to true; every other value, including Polygon and Polyline,
		/// returns false.
		/// </summary>
		internal static bool IsShape(Operator _operator)	{
			switch(_operator) {
				case Operator.Rectangle:
				case Operator.Ellipse:
				case Operator.Line:
				case Operator.Image:
				case Operator.Star:
				case Operator.Shape:
				case Operator.Pie:
				case Operator.Arc:
					return true;
			}
			return false;
		}
		
		internal static bool IsTransform(Operator _operator) {
			if(_operator == Operator.Transform)	{
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Returns false for every operator, so no operator is reported as unsupported.
		/// </summary>
		internal static bool IsUnsupported(Operator _operator) {
			return false;
		}
		
		internal static bool IsPolygonOrPolyline(Operator _operator) {
			if(_operator == Operator.Polygon || _operator == Operator.Polyline)	{
				return true;
			}
			return false;
		}
		
		internal static bool IsZoomOrRoam(Operator _operator) {
			if(_operator == Operator.ZoomIn || _operator == Operator.ZoomOut || _operator == Operator.Roam) {
				return true;
			}
			return false;
		}
		
		internal static bool IsPieOrArc(Operator _operator) {
			if(_operator == Operator.Pie || _operator == Operator.Arc)	{
				return true;
			}
			return false;
		}
	}
}
