/*
 * Turns a decimal string, with or without an exponent part, into a float that the instance keeps
 * and exposes through Value.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using Resources2;
using ValueTypes;

namespace Conversion
{
	internal class ScientificNumber : ValueBase
	{
		public float Value
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.number;
			}
		}

		/// <summary>
		/// If the string has an E or e, the part before it is the mantissa and the part after it is
		/// an integer power of ten. The two are multiplied in double and then narrowed to float, so
		/// "15e2" gives 15 * 10^2 = 1500. An empty string yields 0, and a null string throws on the
		/// Length check.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static float ParseFloat(string value)
		{
			if (value.Length > 0)
			{
				// The mantissa's decimal separator comes from the string table, not the current
				// culture, but the exponent is parsed with the current culture.
				NumberFormatInfo numberFormatInfo = new NumberFormatInfo();
				numberFormatInfo.NumberDecimalSeparator = StringTable.GetLiteral(2512);
				string text = value;
				float result;
				int index = text.IndexOfAny(new char[]
				{
					'E',
					'e'
				});
				if (index > -1)
				{
					result = (float)((double)float.Parse(text.Substring(0, index), numberFormatInfo) * Math.Pow(10.0, (double)int.Parse(text.Substring(index + 1))));
				}
				else
				{
					result = float.Parse(text, numberFormatInfo);
				}
				return result;
			}
			return 0f;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ScientificNumber(string value)
		{
			this.number = ScientificNumber.ParseFloat(value);
		}

		private float number;
	}
}
