/*
 * Holds an SVG rectangle as a RectangleF, either parsed from "x y width height" text or built from
 * an existing rectangle. It writes the values back in the same order using invariant-culture
 * numbers. Being a struct, copies are independent, so setting X or Width on a copy leaves the
 * original unchanged.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;
using EldaLix.SVG.Interface;
using EldaLix.SVG.Interface.DataType;

namespace EldaLix.SVG.DataType
{
	public struct SVGRect : ISVGRect 
	{
		#region ** variables
		RectangleF rect;
		Boolean isChanged;
		String defaultValue;
		#endregion

		#region ** constructor and destructor
		public SVGRect(String rectstr)
		{
			defaultValue = String.Empty;
			rect = RectangleF.Empty;
			isChanged = false;
			// Commas and runs of whitespace both become single separators, so "0,0 100 50" yields
			// the four fields 0, 0, 100 and 50.
			String trimstr = Regex.Replace(rectstr, @"(\s+)|(,)", " ");
			String[] fields = trimstr.Split(new Char[]{' '}, StringSplitOptions.RemoveEmptyEntries);
			// Any other field count leaves rect as RectangleF.Empty, which IsEmpty then reports.
			if (fields.Length == 4) {
				float x = SVGNumber.ParseNumberStr(fields[0]);
				float y = SVGNumber.ParseNumberStr(fields[1]);
				float width = SVGNumber.ParseNumberStr(fields[2]);
				float height = SVGNumber.ParseNumberStr(fields[3]);
				rect = new RectangleF(x, y, width, height);
			}
		}

		public SVGRect(RectangleF oriRect)
		{
			isChanged = false;
			defaultValue = String.Empty;
			rect = oriRect;
		}
		#endregion

		#region ** properties

		#region X
		public float X
		{
			get
			{
				return rect.X;
			}
			set
			{
				rect.X = value;
			}
		}
		#endregion
		#region Y
		public float Y 
		{
			get
			{
				return rect.Y;
			}
			set
			{
				rect.Y = value;
			}
		}
		#endregion
		#region Width
		public float Width 
		{
			get
			{
				return rect.Width;
			}
			set
			{
				rect.Width = value;
			}
		}
		#endregion
		#region Height
		public float Height 
		{
			get
			{
				return rect.Height;
			}
			set
			{
				rect.Height = value;
			}
		}
		#endregion
		#region GDIRect
		public RectangleF GDIRect 
		{
			get
			{
				return rect;
			}
		}
		#endregion
		#region DefaultValue
		public String DefaultValue
		{
			get
			{
				return defaultValue;
			}
		}
		#endregion
		#region IsEmpty
		public Boolean IsEmpty 
		{
			get
			{
				return rect.IsEmpty;
			}
		}
		#endregion
		#endregion

		#region ** operator overrides
		public override string ToString()
		{
			// Output uses spaces only, for example "0 0 100 50", which the string constructor
			// reads back into the same four fields.
			return X.ToString(CultureInfo.InvariantCulture) + " " + Y.ToString(CultureInfo.InvariantCulture) + " " + Width.ToString(CultureInfo.InvariantCulture) + " " + Height.ToString(CultureInfo.InvariantCulture);
		}
		#endregion
	}
}
