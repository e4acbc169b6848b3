using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.XPath;
using Headers.Parsing;
using ReferenceModel;
using Templating;

namespace XPathRules
{
    /// <summary>
    /// A style rule: a selector list and the declaration block that follows it. Each selector is
    /// turned into an XPath test that is evaluated with the styled element as the context node.
    /// When at least one selector matches, every declaration goes into the element's value
    /// collection, with the specificity of the most specific matching selector as its priority.
    /// </summary>
    internal class XPathRule : TemplateBase
    {
        #region ** variables

        /// <summary>
        /// A CSS identifier without escapes.
        /// </summary>
        private const string Identifier = @"-?[_a-zA-Z\u0080-\uFFFF][\w\u0080-\uFFFF-]*";

        /// <summary>
        /// The namespace prefix of a qualified name: a prefix, an asterisk or nothing, then '|'.
        /// </summary>
        private static readonly string qualifiedPrefix = @"(?:\*|" + Identifier + @")?\|";

        /// <summary>
        /// One token of a selector, read from the position the previous token ended at.
        /// </summary>
        private static readonly string patternSource =
            @"\G(?:(?<combinator>\s*[>+~]\s*|\s+)" +
            @"|(?<prefix>" + qualifiedPrefix + @")?(?<type>\*|" + Identifier + @")" +
            @"|\#(?<id>" + Identifier + @")" +
            @"|\.(?<class>" + Identifier + @")" +
            @"|\[\s*(?<attribute>" + Identifier + @")\s*(?:(?<operator>[~|^$*]?=)\s*" +
            @"(?:""(?<value>[^""]*)""|'(?<value>[^']*)'|(?<value>[^\]\s]+))\s*)?\]" +
            @"|:(?<pseudo>:?" + Identifier + @"))";

        private static readonly Regex selectorToken = new Regex(patternSource);

        /// <summary>
        /// Weights of the three specificity counts: ids, then classes, attributes and
        /// pseudo-classes, then element types. Each count is capped below its weight step.
        /// </summary>
        private const int IdWeight = 10000;
        private const int ClassWeight = 100;
        private const int CountLimit = 99;

        private string selectorText;
        private XPathExpression[] tests;
        private int[] specificities;
        private ValueCollection declarations;
        private string[] names;
        private string[] propertyValues;
        private string[] priorities;

        #endregion

        #region ** constructor

        /// <summary>
        /// initialise the rule; the selectors and declarations are filled in by Parse.
        /// </summary>
        /// <param name="context">the style sheet the rule belongs to.</param>
        internal XPathRule(ParseContext context)
            : base(context)
        {
            this.selectorText = string.Empty;
            this.tests = new XPathExpression[0];
            this.specificities = new int[0];
            this.declarations = new ValueCollection();
            this.names = new string[0];
            this.propertyValues = new string[0];
            this.priorities = new string[0];
        }

        #endregion

        #region ** properties

        /// <summary>
        /// gets the regular expression source that reads one selector token: a combinator, a
        /// type or universal selector with an optional namespace prefix, an id, a class, an
        /// attribute test or a pseudo-class.
        /// </summary>
        internal static string PatternSource
        {
            get
            {
                return patternSource;
            }
        }

        /// <summary>
        /// gets the regular expression source of a namespace prefix in a qualified name, such as
        /// "svg|", "*|" or "|".
        /// </summary>
        internal static string QualifiedPrefix
        {
            get
            {
                return qualifiedPrefix;
            }
        }

        #endregion

        #region ** methods

        #region Text
        public override string Text()
        {
            return this.selectorText + " {" + this.declarations.Serialize() + "}";
        }
        #endregion

        #region Parse
        /// <summary>
        /// parses a rule from the front of content: the selector list up to the first '{' and
        /// the declaration block after it.
        /// </summary>
        /// <param name="content">the style sheet text; advanced past the rule on success.</param>
        /// <param name="parseContext">the style sheet being parsed.</param>
        /// <returns>null, with content unchanged, when no selector list and block start are
        /// found; otherwise the rule. A rule whose selector list cannot be read is still
        /// returned and consumed, but it applies to no element.</returns>
        internal static XPathRule Parse(ref string content, ParseContext parseContext)
        {
            int blockStart = FindBlockStart(content);
            if (blockStart < 0)
            {
                return null;
            }
            string selectors = content.Substring(0, blockStart).Trim();
            if (selectors.Length == 0)
            {
                return null;
            }

            XPathRule rule = new XPathRule(parseContext);
            rule.selectorText = selectors;
            rule.ParseSelectors(selectors);

            // the declaration block is read by the value collection, which consumes the block
            // brackets and the declarations between them.
            content = content.Substring(blockStart);
            rule.declarations = ValueCollection.Parse(ref content);

            rule.names = rule.declarations.Keys();
            rule.propertyValues = new string[rule.names.Length];
            rule.priorities = new string[rule.names.Length];
            for (int i = 0; i < rule.names.Length; i++)
            {
                // captured blocks of the sheet (such as quoted strings) are put back into the
                // values here, once, rather than on every element the rule is applied to.
                rule.propertyValues[i] = rule.ReplaceTokens(rule.declarations.GetAttribute(rule.names[i]));
                rule.priorities[i] = rule.declarations.GetValue(rule.names[i]);
            }
            return rule;
        }

        /// <summary>
        /// finds the '{' that opens the declaration block, skipping quoted strings and attribute
        /// brackets of the selectors; -1 when there is none.
        /// </summary>
        private static int FindBlockStart(string content)
        {
            char quote = '\0';
            int brackets = 0;
            for (int i = 0; i < content.Length; i++)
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
                else if (c == '[')
                {
                    brackets++;
                }
                else if (c == ']' && brackets > 0)
                {
                    brackets--;
                }
                else if (c == '{' && brackets == 0)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// splits the selector list at its top-level commas and compiles each selector. If any
        /// selector cannot be read, the whole list is dropped, so the rule matches nothing.
        /// </summary>
        private void ParseSelectors(string text)
        {
            ArrayList selectors = SplitSelectorList(text);
            XPathExpression[] compiled = new XPathExpression[selectors.Count];
            int[] weights = new int[selectors.Count];
            for (int i = 0; i < selectors.Count; i++)
            {
                string test;
                int specificity;
                if (!this.TryBuildTest((string)selectors[i], out test, out specificity))
                {
                    return;
                }
                try
                {
                    compiled[i] = XPathExpression.Compile(test);
                }
                catch (XPathException)
                {
                    return;
                }
                weights[i] = specificity;
            }
            this.tests = compiled;
            this.specificities = weights;
        }

        /// <summary>
        /// splits a selector list at the commas that are outside quotes and brackets.
        /// </summary>
        private static ArrayList SplitSelectorList(string text)
        {
            ArrayList result = new ArrayList();
            char quote = '\0';
            int depth = 0;
            int start = 0;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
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
                else if (c == '[' || c == '(')
                {
                    depth++;
                }
                else if ((c == ']' || c == ')') && depth > 0)
                {
                    depth--;
                }
                else if (c == ',' && depth == 0)
                {
                    result.Add(text.Substring(start, i - start).Trim());
                    start = i + 1;
                }
            }
            result.Add(text.Substring(start).Trim());
            return result;
        }

        /// <summary>
        /// turns one selector into an XPath test that is true when the context element matches,
        /// and counts its specificity.
        /// </summary>
        /// <returns>false when the selector is empty or holds a part that cannot be read.</returns>
        private bool TryBuildTest(string selector, out string test, out int specificity)
        {
            test = null;
            specificity = 0;
            if (selector.Length == 0)
            {
                return false;
            }

            int ids = 0;
            int classes = 0;
            int types = 0;
            ArrayList conditions = new ArrayList();
            string combined = null;
            char pendingCombinator = '\0';
            int position = 0;

            while (position < selector.Length)
            {
                Match token = selectorToken.Match(selector, position);
                if (!token.Success || token.Length == 0)
                {
                    return false;
                }
                position += token.Length;

                if (token.Groups["combinator"].Success)
                {
                    // a combinator closes the compound selector before it; one with nothing in
                    // front of it, or two in a row, is an error.
                    if (conditions.Count == 0)
                    {
                        return false;
                    }
                    combined = Combine(combined, pendingCombinator, conditions);
                    conditions.Clear();
                    string symbol = token.Groups["combinator"].Value.Trim();
                    pendingCombinator = symbol.Length == 0 ? ' ' : symbol[0];
                }
                else if (token.Groups["type"].Success)
                {
                    // a type selector may only open a compound selector.
                    if (conditions.Count > 0)
                    {
                        return false;
                    }
                    string prefix = token.Groups["prefix"].Value;
                    string name = token.Groups["type"].Value;
                    string condition = "true()";
                    if (prefix == "|")
                    {
                        condition = "namespace-uri()=''";
                    }
                    else if (prefix.Length > 0 && prefix != "*|")
                    {
                        // a named prefix needs a namespace declaration, which the style sheet
                        // does not provide, so the selector is invalid.
                        return false;
                    }
                    if (name != "*")
                    {
                        condition = (condition == "true()" ? string.Empty : condition + " and ") + "local-name()=" + Literal(name);
                        types++;
                    }
                    conditions.Add(condition);
                }
                else if (token.Groups["id"].Success)
                {
                    conditions.Add("@id=" + Literal(token.Groups["id"].Value));
                    ids++;
                }
                else if (token.Groups["class"].Success)
                {
                    conditions.Add(WordTest("@class", token.Groups["class"].Value));
                    classes++;
                }
                else if (token.Groups["attribute"].Success)
                {
                    // a quoted value may have been captured as a block of the sheet; it is put
                    // back before the test is built.
                    string value = this.ReplaceTokens(token.Groups["value"].Value);
                    string condition = AttributeTest(token.Groups["attribute"].Value, token.Groups["operator"].Value, value);
                    if (condition == null)
                    {
                        return false;
                    }
                    conditions.Add(condition);
                    classes++;
                }
                else if (token.Groups["pseudo"].Success)
                {
                    string condition = PseudoClassTest(token.Groups["pseudo"].Value);
                    if (condition == null)
                    {
                        return false;
                    }
                    conditions.Add(condition);
                    classes++;
                }
            }

            // a selector may not end with a combinator.
            if (conditions.Count == 0)
            {
                return false;
            }
            combined = Combine(combined, pendingCombinator, conditions);
            test = "boolean(" + combined + ")";
            specificity = Math.Min(ids, CountLimit) * IdWeight + Math.Min(classes, CountLimit) * ClassWeight + Math.Min(types, CountLimit);
            return true;
        }

        /// <summary>
        /// joins the test of a compound selector to the test of everything left of it. The left
        /// test is evaluated on the ancestor, parent or preceding sibling that the combinator
        /// names, so the chain is checked from the styled element outwards.
        /// </summary>
        private static string Combine(string left, char combinator, ArrayList conditions)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append('(');
            for (int i = 0; i < conditions.Count; i++)
            {
                if (i > 0)
                {
                    builder.Append(" and ");
                }
                builder.Append('(').Append((string)conditions[i]).Append(')');
            }
            builder.Append(')');
            if (left == null)
            {
                return builder.ToString();
            }
            switch (combinator)
            {
                case '>':
                    builder.Append(" and parent::*[").Append(left).Append(']');
                    break;
                case '+':
                    builder.Append(" and preceding-sibling::*[1][").Append(left).Append(']');
                    break;
                case '~':
                    builder.Append(" and preceding-sibling::*[").Append(left).Append(']');
                    break;
                default:
                    builder.Append(" and ancestor::*[").Append(left).Append(']');
                    break;
            }
            return builder.ToString();
        }

        /// <summary>
        /// the test for an attribute selector; null for an operator that is not known.
        /// </summary>
        private static string AttributeTest(string name, string op, string value)
        {
            string attribute = "@*[local-name()=" + Literal(name) + " and namespace-uri()='']";
            string literal = Literal(value);
            switch (op)
            {
                case "":
                    return attribute;
                case "=":
                    return attribute + "=" + literal;
                case "~=":
                    // a word list never holds an empty word or one with white space in it.
                    if (value.Length == 0 || Regex.IsMatch(value, @"\s"))
                    {
                        return "false()";
                    }
                    return WordTest(attribute, value);
                case "|=":
                    return "(" + attribute + "=" + literal + " or starts-with(" + attribute + ", " + Literal(value + "-") + "))";
                case "^=":
                    return value.Length == 0 ? "false()" : "starts-with(" + attribute + ", " + literal + ")";
                case "$=":
                    return value.Length == 0 ? "false()" : "substring(" + attribute + ", string-length(" + attribute + ") - " + value.Length + " + 1)=" + literal;
                case "*=":
                    return value.Length == 0 ? "false()" : "contains(" + attribute + ", " + literal + ")";
            }
            return null;
        }

        /// <summary>
        /// the test that a white-space separated word list holds the word.
        /// </summary>
        private static string WordTest(string attribute, string word)
        {
            return "contains(concat(' ', normalize-space(" + attribute + "), ' '), " + Literal(" " + word + " ") + ")";
        }

        /// <summary>
        /// the test for a pseudo-class. The tree-structural ones are tested; the user-action and
        /// link states and the pseudo-elements never hold for an element being drawn. Null for a
        /// pseudo-class that is not known, which makes the selector invalid.
        /// </summary>
        private static string PseudoClassTest(string name)
        {
            switch (name.ToLowerInvariant())
            {
                case "first-child":
                    return "not(preceding-sibling::*)";
                case "last-child":
                    return "not(following-sibling::*)";
                case "only-child":
                    return "not(preceding-sibling::*) and not(following-sibling::*)";
                case "root":
                    return "not(parent::*)";
                case "link":
                case "visited":
                case "hover":
                case "active":
                case "focus":
                case "first-line":
                case "first-letter":
                case "before":
                case "after":
                case ":first-line":
                case ":first-letter":
                case ":before":
                case ":after":
                    return "false()";
            }
            return null;
        }

        /// <summary>
        /// writes text as an XPath string literal; text holding both quote characters is built
        /// with concat().
        /// </summary>
        private static string Literal(string text)
        {
            if (text.IndexOf('\'') < 0)
            {
                return "'" + text + "'";
            }
            if (text.IndexOf('"') < 0)
            {
                return "\"" + text + "\"";
            }
            return "concat('" + text.Replace("'", "', \"'\", '") + "')";
        }
        #endregion

        #endregion

        #region ** TemplateBase overrides
        /// <summary>
        /// writes the declarations into values when one of the selectors matches the target
        /// element. Rules are rendered in sheet order and a value is replaced at an equal or
        /// higher priority, so among equally specific rules the later one wins.
        /// </summary>
        public override void Render(RenderContext renderContext, ValueCollection values)
        {
            XmlElement element = renderContext.TargetElement;
            if (element == null || this.names.Length == 0)
            {
                return;
            }

            XPathNavigator navigator = element.CreateNavigator();
            int priority = -1;
            for (int i = 0; i < this.tests.Length; i++)
            {
                if (this.specificities[i] > priority && (bool)navigator.Evaluate(this.tests[i]))
                {
                    priority = this.specificities[i];
                }
            }
            if (priority < 0)
            {
                return;
            }

            for (int i = 0; i < this.names.Length; i++)
            {
                values.Set(this.names[i], this.propertyValues[i], this.priorities[i], priority);
            }
        }
        #endregion
    }
}
