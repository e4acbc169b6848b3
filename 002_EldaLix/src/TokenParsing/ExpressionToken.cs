/*
 * Recognises an expression at the head of the text being parsed and turns it into a token. The
 * token's inner value collection is parsed from the text that follows. TryParse takes the text by
 * reference, so the caller's string loses what the token and its values consumed.
 */
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Headers.Parsing;
using Resources2;
using Templating;
using Tokens;
using StyleValues;

namespace TokenParsing
{
	internal class ExpressionToken : TemplateBase, IToken
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public IValueCollection Inner()
		{
			return this.inner;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal ExpressionToken(ParseContext context) : base(context)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public override string Text()
		{
			// The token adds no text of its own, because its content lives in the inner
			// collection.
			return string.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static ExpressionToken TryParse(ref string text, ParseContext context)
		{
			// A null result means no expression was found, and in that case text is left
			// unchanged.
			ExpressionToken result = null;
			Match match = ExpressionToken.pattern.Match(text);
			if (match.Success && match.Length > 0)
			{
				// The matched length is cut from the front before ValueCollection.Parse reads the
				// rest through the same reference.
				text = text.Substring(match.Length);
				result = new ExpressionToken(context);
				result.inner = ValueCollection.Parse(ref text);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static ExpressionToken()
		{
			// The pattern is compiled once for the type and shared by every TryParse call.
			ExpressionToken.pattern = new Regex(StringTable.GetLiteral(3778));
		}

		private static Regex pattern;

		private ValueCollection inner;
	}
}
