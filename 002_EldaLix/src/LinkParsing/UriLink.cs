using System;
using System.Text.RegularExpressions;
using Templating;
using ReferenceModel;
using StylesheetParsing;
using Headers.Parsing;
using EldaLix.SVG.Interface;
using Collections;

namespace LinkParsing
{
    class UriLink : TemplateBase, ILinkSource, CollectionItem
    {
        #region ** variables

        static Regex importRegex;
        ParseContext styleSheet;
        String fileName;
        #endregion

        #region ** constructor and destructor

        static UriLink()
        {
            importRegex = new Regex(@"^@import\s+(?:url\(\s*)?[""']?(?<filename>[^""'\s;)]*)[""']?\s*\)?[^;]*;?");
        }

        /// <summary>
        /// initiailise the class.
        /// </summary>
        /// <param name="reference">the doc instance to which this instance of atrule spec belongs to.</param>
        internal UriLink(IReference reference)
            : base(reference)
        {
            fileName = String.Empty;
        }
        #endregion

        #region ** properties

        #region StyleSheet
        /// <summary>
        /// gets the style sheet imported by this at-rule.
        /// </summary>
        public ParseContext GetStyleSheet()
        {
            return styleSheet;
        }
        #endregion
        #endregion

        #region ** methods

        #region Text
        public override String Text()
        {
            String text = "@import ";
            // fileName holds the location parsed by TryCreate, quoted in the rule text.
            if (fileName != null)
            {
                text += "\"" + fileName + "\"";
            }
            return text;
        }
        #endregion

        #region TryCreate
        /// <summary>
        /// check if the specified stylesheet is an @import rule.
        /// </summary>
        /// <param name="content">the stylesheet string to check.</param>
        /// <param name="parseContext">the current base href.</param>
        /// <returns>null if it is invalid otherwise the new atrulespec instnace.</returns>
        internal static UriLink TryCreate(ref String content, ParseContext parseContext)
        {
            Match match = importRegex.Match(content);
            UriLink link = null;

            if (match.Success)
            {
                String location = match.Groups["filename"].Value;
                // the matched text is consumed even when the file name is empty and no link is
                // made.
                content = content.Substring(match.Length);

                if (location.Length > 0)
                {
                    link = new UriLink(parseContext);
                    link.fileName = location;

                    // tokens are replaced before the Uri is built, so a relative location is
                    // resolved after substitution.
                    location = link.ReplaceTokens(location);
                    Uri uri = null;
                    try
                    {
                        if (parseContext != null)
                        {
                            // a relative location resolves against the base href; without a
                            // context it must be an absolute uri.
                            uri = new Uri(parseContext.Href, location);
                        }
                        else
                        {
                            uri = new Uri(location);
                        }
                    }
                    catch
                    {
                    }
                    // an unparseable location still returns the link, but with no style sheet, so
                    // Render draws nothing for it.
                    if (uri != null)
                    {
                        // media type and title are taken from the importing context, or empty when
                        // there is none.
                        link.styleSheet = new ParsedStylesheetReference(uri, parseContext == null ? String.Empty : parseContext.GetMediaType(), parseContext == null ? String.Empty : parseContext.Title);
                    }
                }
            }
            return link;
        }
        #endregion

        #region ** TemplateBase overrides
        public override void Render(RenderContext renderContext, ValueCollection values)
        {
            if (styleSheet != null)
            {
                ((ParsedStylesheetReference)styleSheet).RenderTo(renderContext, values);
            }
        }
        #endregion
        #endregion
    }
}
