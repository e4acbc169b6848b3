using System.Text.RegularExpressions;
using CollectionTypes = Collections;
using TemplateTypes = Templating;

namespace Headers.Attributes {
    /// <summary>
    /// Holds the attribute list that follows a matched header prefix; it contributes no text of its
    /// own.
    /// </summary>
    class ParsedHeader : Templating.TemplateBase, HeaderTokens.IHeaderToken, CollectionTypes.CollectionItem {
        static Regex headerPattern;
        Headers.Parsing.ValueCollection values;

        internal ParsedHeader(TemplateTypes.ParseContext context) : base(context) 
        {
        }

        public StyleValues.IValueCollection Values() {
            return this.values;
        }

        public override string Text() {
            return string.Empty;
        }



        /// <summary>
        /// Returns null and leaves text unchanged when the prefix does not match or matches empty;
        /// otherwise text is advanced past both the prefix and the attribute list.
        /// </summary>
        internal static ParsedHeader Parse(ref string text, TemplateTypes.ParseContext context) {
            ParsedHeader header;
            header = null;
            Match match;
            match = headerPattern.Match(text);
            if (match.Success && match.Length > 0) {
                text = text.Substring(match.Length);
                header = new ParsedHeader(context);
                header.values = Headers.Parsing.ValueCollection.Parse(ref text);
            }
            return header;
        }

        static ParsedHeader() {
            headerPattern = new Regex(Resources2.StringTable.GetLiteral(12252));
        }
    }
}
