using System;
using System.Text;
using System.Text.RegularExpressions;
using Collections;
using ContentParsing;
using Headers.Parsing;
using ReferenceModel;
using Templating;

namespace XPathRules
{
    /// <summary>
    /// The @media rule: a media query list and the rules of its block, which apply only when the
    /// list names the screen the document is drawn on.
    /// </summary>
    internal class ImageParser : TemplateBase
    {
        #region ** variables

        private static Regex mediaRegex = new Regex(@"^@media(?![\w-])(?<media>[^{;]*)\{");

        private string mediaText;
        private ParsedRuleList rules;

        #endregion

        #region ** constructor

        /// <summary>
        /// initialise the rule.
        /// </summary>
        /// <param name="context">the style sheet the rule belongs to.</param>
        internal ImageParser(ParseContext context)
            : base(context)
        {
            this.mediaText = string.Empty;
            this.rules = new ParsedRuleList(context);
        }

        #endregion

        #region ** methods

        public override string Text()
        {
            StringBuilder text = new StringBuilder();
            text.Append("@media ").Append(this.mediaText).Append(" {");
            for (int i = 0; i < this.rules.Count; i++)
            {
                text.Append(' ').Append(this.rules.GetItem(i).Text());
            }
            text.Append(" }");
            return text.ToString();
        }

        /// <summary>
        /// parses an @media rule from the front of content: the media query list, then the
        /// rules up to the '}' that closes the block. A block left open runs to the end of the
        /// sheet.
        /// </summary>
        /// <param name="content">the style sheet text; advanced past the rule on success.</param>
        /// <param name="parseContext">the style sheet being parsed.</param>
        /// <returns>null, with content unchanged, when content does not start with an @media
        /// rule; otherwise the rule.</returns>
        internal static CollectionItem Parse(ref string content, ParseContext parseContext)
        {
            Match match = mediaRegex.Match(content);
            if (!match.Success)
            {
                return null;
            }

            int blockEnd = FindBlockEnd(content, match.Length);
            string block = content.Substring(match.Length, blockEnd - match.Length);
            content = blockEnd < content.Length ? content.Substring(blockEnd + 1) : string.Empty;

            ImageParser rule = new ImageParser(parseContext);
            rule.mediaText = match.Groups["media"].Value.Trim();
            rule.rules = ParsedRuleList.ParseItems(ref block, parseContext);
            return rule;
        }

        /// <summary>
        /// finds the '}' that closes the block whose content starts at start, skipping nested
        /// blocks and quoted strings; the length of content when the block is not closed.
        /// </summary>
        private static int FindBlockEnd(string content, int start)
        {
            char quote = '\0';
            int depth = 0;
            for (int i = start; i < content.Length; i++)
            {
                char c = content[i];
                if (quote != '\0')
                {
                    if (c == quote)
                    {
                        quote = '\0';
                    }
                }
                else if (c == '"' || c == '\'')
                {
                    quote = c;
                }
                else if (c == '{')
                {
                    depth++;
                }
                else if (c == '}')
                {
                    if (depth == 0)
                    {
                        return i;
                    }
                    depth--;
                }
            }
            return content.Length;
        }

        /// <summary>
        /// whether the media query list applies to the screen. An empty list applies to all
        /// media. A query applies when its media type is "all" or "screen" or is left out;
        /// "not" turns a query round and "only" is ignored. Media features are not tested.
        /// </summary>
        private bool AppliesToScreen()
        {
            if (this.mediaText.Length == 0)
            {
                return true;
            }
            foreach (string query in this.mediaText.Split(','))
            {
                string[] words = query.Trim().ToLowerInvariant().Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }
                int index = 0;
                bool negated = words[0] == "not";
                if (negated || words[0] == "only")
                {
                    index++;
                }
                string mediaType = index < words.Length ? words[index] : "all";
                bool applies = mediaType.StartsWith("(") || mediaType == "all" || mediaType == "screen";
                if (applies != negated)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region ** TemplateBase overrides
        /// <summary>
        /// renders the rules of the block, in order, when the media query list applies.
        /// </summary>
        public override void Render(RenderContext renderContext, ValueCollection values)
        {
            if (this.AppliesToScreen())
            {
                this.rules.Render(renderContext, values);
            }
        }
        #endregion
    }
}
