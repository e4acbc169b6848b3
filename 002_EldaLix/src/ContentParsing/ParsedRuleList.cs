/*
 * Parses stylesheet-like text into an ordered list of rule items, then renders them in that order.
 * ParseItems reads the text from the front. It hands each at-rule to a chain of specialised
 * parsers and anything else to XPathRule.Parse; each parser consumes what it recognises from the
 * shared ref string. A leading "<" makes the block enclosed: it ends at the next ">" at its level,
 * and whatever follows stays in the caller's string. The content constructor runs ParseItems and
 * copies its items, and Render passes the render context and values to each item in turn.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using EldaLix.SVG.Interface;
using Templating;
using LinkParsing;
using TokenParsing;
using Headers.Attributes;
using XPathRules;
using Collections;
using ReferenceModel;

namespace ContentParsing
{
    class ParsedRuleList : IItemCollection
    {
        #region ** variables

        /// <summary>
        /// Built once by the static constructor and shared by all instances; it is used only to
        /// skip at-rules that none of the item parsers accept.
        /// </summary>
        static Regex skipAtRuleRegex;
        ArrayList items;
        ParseContext context;

        #endregion

        #region ** constructor and destructor

        static ParsedRuleList()
        {
            // Matches "@" and the prelude up to ";" or "{", then either ";", a brace block nested
            // at most three levels deep, or end of input; for "@media print { a { b } } x" the
            // match stops just before " x".
            skipAtRuleRegex = new Regex(@"^@[^;{]*(?:;|\{(?:[^{}]|\{(?:[^{}]|\{[^{}]*\})*\})*\}|$)?");
        }

        /// <summary>
        /// initialise the class
        /// </summary>
        /// <param name="content">the xml content.</param>
        /// <param name="parseContext">the base href</param>
        internal ParsedRuleList(String content, ParseContext parseContext)
        {
            items = new ArrayList();

            String text = content;
            // ParseItems works on a local copy, so the caller's string is not consumed, and any
            // text left after a closing ">" is dropped here.
            items.AddRange(ParsedRuleList.ParseItems(ref text, parseContext).items);

            context = parseContext;
        }



        /// <summary>
        /// initialise the class.
        /// </summary>
        /// <param name="parseContext">the base href.</param>
        internal ParsedRuleList(ParseContext parseContext)
        {
            items = new ArrayList();
            context = parseContext;
        }
        #endregion

        #region ** properties

        #region Count
        /// <summary>
        /// gets the number of resource nodes in this style sheet.
        /// </summary>
        public int Count
        {
            get
            {
                return items.Count;
            }
        }
        #endregion

        #endregion

        #region ** methods

        /// <summary>
        /// retrieves the item at the specified index.
        /// </summary>
        /// <param name="index">the zero-based index of the item to get.</param>
        /// <returns>the item at the specified index.</returns>
        public CollectionItem GetItem(int index)
        {
            // An out-of-range index, including a negative one, gives null instead of throwing.
            if (index >= 0 && index < items.Count)
            {
                return (CollectionItem)items[index];
            }
            return null;
        }



        /// <summary>
        /// Consumes content from the front and returns the items found. Any exception, including
        /// the ones thrown below, silently ends parsing and returns the list built so far, so
        /// malformed input yields a partial list. Null content returns null, because the list has
        /// not been created yet.
        /// </summary>
        internal static ParsedRuleList ParseItems(ref String content, ParseContext parseContext)
        {
            ParsedRuleList list = null;

            try
            {

                Boolean enclosed = false;
                content = content.Trim();

                if (content.StartsWith("<"))
                {
                    enclosed = true;
                    content = content.Substring(1);
                }

                list = new ParsedRuleList(parseContext);
                while (true)
                {
                    content = content.Trim();
                    if (content.Length == 0)
                    {
                        // An enclosed block that runs out before its ">" throws, and the catch
                        // below turns that into returning the items parsed so far.
                        if (enclosed)
                        {
                            throw new Exception("invalid stylesheet");
                        }
                        break;
                    }
                    else if (content.StartsWith(">"))
                    {
                        // The ">" is consumed and the rest stays in content, so an enclosing
                        // parser can continue after this block.
                        content = content.Substring(1);
                        break;
                    }
                    else if (content.StartsWith("@"))
                    {
                        CollectionItem item = null;

                        // Parsers are tried in a fixed order and the first non-null result wins,
                        // so reordering them changes which parser claims a given at-rule.
                        item = ValueParser.Parse(ref content, parseContext);

                        if (item == null)
                        {
                            item = UriLink.TryCreate(ref content, parseContext);

                            if (item == null)
                            {
                                item = ParsedHeader.Parse(ref content, parseContext);

                                if (item == null)
                                {
                                    item = ExpressionToken.TryParse(ref content, parseContext);

                                    if (item == null)
                                    {
                                        item = ImageParser.Parse(ref content, parseContext);

                                        // just ignore this atrule
                                        if (item == null)
                                        {
                                            // an at-rule no parser claims is skipped without
                                            // adding an item; the pattern matches at least the
                                            // at-keyword, so content always advances here.
                                            Match match = skipAtRuleRegex.Match(content);
                                            if (match.Success)
                                            {
                                                content = content.Substring(match.Length);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        if (item != null)
                        {
                            list.items.Add(item);
                        }
                    }
                    else
                    {
                        XPathRule rule = XPathRule.Parse(ref content, parseContext);
                        if (rule != null)
                        {
                            list.items.Add(rule);
                        }
                        else
                        {
                            // something is wrong here?
                            // to prevent jamming, just exit
                            int openIndex = content.IndexOf("<");
                            int closeIndex = content.IndexOf(">");
                            int cdataEndIndex = content.IndexOf("]]>");
                            int skipIndex;

                            // A "]]>" found before the first "<" takes precedence over ">"; with
                            // no "<" at all, openIndex is -1 and the close bracket is used.
                            if (cdataEndIndex > 0 && cdataEndIndex < openIndex)
                            {
                                skipIndex = cdataEndIndex;
                            }
                            else
                            {
                                skipIndex = closeIndex;
                            }
                            // For "junk>a{b}", skipIndex is 4 and content becomes "a{b}"; with no
                            // ">" the throw ends parsing through the catch below.
                            if (skipIndex > -1)
                            {
                                content = content.Substring(skipIndex + 1);
                            }
                            else
                            {
                                throw new Exception("parse stylesheet failed", null);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return list;
        }

        #endregion

        #region ** IItemCollection interface implementation
        public void Render(RenderContext renderContext, Headers.Parsing.ValueCollection values)
        {

            // Each item must be a TemplateBase, because the foreach casts and would throw
            // InvalidCastException otherwise; null entries are skipped.
            foreach (TemplateBase item in items)
            {
                if (item != null)
                {
                    item.Render(renderContext, values);
                }
            }
        }
        #endregion
    }
}
