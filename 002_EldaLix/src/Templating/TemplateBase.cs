/*
 * Base for template items that link a source reference to a private copy of its placeholder
 * values. They build text by replacing numbered tokens with those values. Subclasses supply Text
 * and may override Render, which does nothing here. ReplaceTokens finds the tokens and passes each
 * one to ReplaceMatch.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Headers.Parsing;
using ReferenceModel;
using Resources2;
using StylesheetParsing;
using Stubs;
using Collections;

namespace Templating
{
	internal abstract class TemplateBase : CollectionItem
	{
		[SpecialName]
		public abstract string Text();

		[MethodImpl(MethodImplOptions.NoInlining)]
		public TemplateBase(IReference reference)
		{
			// Every template starts at line level with an empty value array, so ReplaceMatch
			// always has an array even when the source carries no values.
			this.level = Placeholder.TemplateLevel.Line;
			this.values = new string[0];
			this.source = reference;
			if (reference is ParsedStylesheetReference && ((ParsedStylesheetReference)reference).placeholderValues != null)
			{
				// Cloning keeps this template's values apart from later changes to the stylesheet
				// reference's own array.
				this.values = (string[])((ParsedStylesheetReference)reference).placeholderValues.Clone();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public byte Level()
		{
			return (byte)this.level;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public CollectionItem Parent()
		{
			return this.parent;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		public IReference Source()
		{
			return this.source;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string ReplaceTokens(string text)
		{
			// The pattern is compiled anew on each call, and each match is replaced by whatever
			// ReplaceMatch returns for it.
			Regex regex = new Regex(StringTable.GetLiteral(3670));
			return regex.Replace(text, new MatchEvaluator(this.ReplaceMatch));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string ReplaceMatch(Match match)
		{
			// The named group's number indexes values, so a number at or past the array length
			// throws; with two values, index 2 fails.
			int index = Convert.ToInt32(match.Groups[StringTable.GetLiteral(3748)].Value);
			string text = this.values[index];
			// When the second named group did not match, all leading and trailing single and
			// double quotes are stripped, so 'abc' becomes abc.
			if (!match.Groups[StringTable.GetLiteral(3764)].Success)
			{
				text = text.Trim(new char[]
				{
					'\'',
					'"'
				});
			}
			return text;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void Render(RenderContext context, ValueCollection collection)
		{
		}

		private Placeholder.TemplateLevel level;

		private TemplateBase parent;

		protected string[] values;

		private IReference source;
	}
}
