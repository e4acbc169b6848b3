using System.Text.RegularExpressions;
using Collections;
using Templating;

namespace XPathRules
{
    /// <summary>
    /// The @charset rule: names the encoding of the style sheet text. The text is already decoded
    /// when it is parsed, so the rule is kept for its text and adds no style values.
    /// </summary>
    internal class ValueParser : TemplateBase
    {
        #region ** variables

        private static Regex charsetRegex = new Regex(@"^@charset\s+(?<encoding>[^;]*?)\s*;");

        private string encoding;

        #endregion

        #region ** constructor

        /// <summary>
        /// initialise the rule.
        /// </summary>
        /// <param name="context">the style sheet the rule belongs to.</param>
        internal ValueParser(ParseContext context)
            : base(context)
        {
            this.encoding = string.Empty;
        }

        #endregion

        #region ** methods

        public override string Text()
        {
            return "@charset \"" + this.encoding + "\";";
        }

        /// <summary>
        /// parses an @charset rule from the front of content.
        /// </summary>
        /// <param name="content">the style sheet text; advanced past the rule on success.</param>
        /// <param name="parseContext">the style sheet being parsed.</param>
        /// <returns>null, with content unchanged, when content does not start with an @charset
        /// rule; otherwise the rule.</returns>
        internal static CollectionItem Parse(ref string content, ParseContext parseContext)
        {
            Match match = charsetRegex.Match(content);
            if (!match.Success)
            {
                return null;
            }
            content = content.Substring(match.Length);

            ValueParser rule = new ValueParser(parseContext);
            // the encoding name is a quoted string, which may have been captured as a block of
            // the sheet.
            rule.encoding = rule.ReplaceTokens(match.Groups["encoding"].Value).Trim('"', '\'');
            return rule;
        }

        #endregion
    }
}
