/*
 * Parses the inherited stylesheet text into a rule list on first use and renders it. Before
 * parsing, PrepareContent replaces each match of one pattern with a numbered placeholder and keeps
 * the original text in placeholderValues by that number. It then strips matches of a second
 * pattern. The result goes to ParsedRuleList with this object as its parse context, and RenderTo
 * renders those rules with a value collection.
 */
namespace StylesheetParsing
{
    using Templating;
    using ReferenceModel;
    using ReferenceKeys;
    using StylesheetLinks;
    using ContentParsing;
    using Collections;
    using Headers.Parsing;
    using Resources2;
    using System.Text.RegularExpressions;
    using System;

    internal class ParsedStylesheetReference : StylesheetReference, ParseContext, IReference
    {
        private ParsedRuleList rules;
		private System.Collections.ArrayList capturedBlocks;
        /// <summary>
        /// Entry i holds the original text of the block whose placeholder carries number i; it
        /// stays null until content is prepared.
        /// </summary>
        internal string[] placeholderValues;

        public ParsedStylesheetReference(LinkElement element)
            : base(element)
        {
            capturedBlocks = new System.Collections.ArrayList();
        }
		public ParsedStylesheetReference(Uri location, string media, string linkTitle) : base(location, media, linkTitle)
		{
			capturedBlocks = new System.Collections.ArrayList();
		}
		/// <summary>
		/// MatchEvaluator callback; the number is the block's zero-based index, so the third match
		/// is stored at index 2 and its placeholder embeds 2.
		/// </summary>
		private string CapturePlaceholder(System.Text.RegularExpressions.Match match)
		{
			capturedBlocks.Add(match.Value);
			return StringTable.GetLiteral(13962) + (capturedBlocks.Count - 1) + StringTable.GetLiteral(13974);
		}
        public IItemCollection GetRules()
        {
            // Parsed once and cached; empty or null content is parsed as an empty string, leaving
            // placeholderValues null.
            if (rules == null)
            {
                string text = PrepareContent();
                rules = new ParsedRuleList(text, this);
            }
            return rules;
        }

        private string PrepareContent()
        {
            if ((GetContent() != null) && GetContent().Length > 0)
            {
                System.Text.RegularExpressions.Regex r = new Regex(StringTable.GetLiteral(13986));
                string s = r.Replace(GetContent(), new MatchEvaluator(CapturePlaceholder));
                // s.GetType() is typeof(string), so this yields a string array; the buffer is
                // cleared afterwards so a later preparation numbers from zero.
                placeholderValues = (string[])capturedBlocks.ToArray(s.GetType());

                capturedBlocks.Clear();
                r = new Regex(StringTable.GetLiteral(14060));
                // Runs after capture, so text inside captured blocks is not touched by this
                // removal.
                s = r.Replace(s, string.Empty);
                return s;
            }
            else
            {
                return "";
            }
        }

        public void RenderTo(RenderContext render, ValueCollection values)
        {
            // The first render triggers the lazy parse.
            GetRules().Render(render, values);
        }
    }
}
