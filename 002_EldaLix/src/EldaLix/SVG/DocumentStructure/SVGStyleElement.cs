/*
 * Holds a style element whose parsed stylesheet is built on first use and cached in rulelist.
 * Setting the text or XML content to a different value drops that cache and marks the owner
 * document modified, so the next style evaluation parses the new content.
 */
using System;
using System.Collections;
using EldaLix.SVG;
using EldaLix.SVG.Document;
using EldaLix.SVG.Interface;
using StylesheetParsing;
using ReferenceKeys;
using Headers.Parsing;

namespace EldaLix.SVG.DocumentStructure
{
    /// <summary>
    /// Summary description for SVGStyleElement.
    /// </summary>
    public class SVGStyleElement : SVGElement, LinkElement
    {
        /// <summary>
        /// Cached parse of this element's content; null until Rules() first runs and again after
        /// InvalidateStyle clears it.
        /// </summary>
        private ParsedStylesheetReference rulelist;

        /// <summary>
        /// Styleable elements that these rules have been applied to, each stored once because of
        /// the Contains check before Add.
        /// </summary>
        private System.Collections.ArrayList InitializedElements;

        public const string DefaultName = "style";

        internal SVGStyleElement(string prefix, string localname, string ns, SVGDocument doc)
            : base(prefix, localname, ns, doc)
        {
            this.InitializedElements = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Builds the parsed stylesheet on the first call and returns the cached one afterwards, so
        /// parsing happens once per content change.
        /// </summary>
        private ParsedStylesheetReference Rules()
        {
            if (this.rulelist == null)
            {
                this.rulelist = new ParsedStylesheetReference(this);
            }
            return this.rulelist;
        }

        public override string InnerText
        {
            get
            {
                return base.InnerText;
            }
            set
            {
                // Comparing first means assigning identical text neither marks the document
                // modified nor discards the cached rules.
                if (base.InnerText != value)
                {
                    base.InnerText = value;
                    InvalidateStyle();
                }
            }
        }

        public override string InnerXml
        {
            get
            {
                return base.InnerXml;
            }
            set
            {
                if (base.InnerXml != value)
                {
                    base.InnerXml = value;
                    InvalidateStyle();
                }
            }
        }

        internal void EvaluateStylesOf(SVGStyleable e, ValueCollection nattr)
        {
            if (this.Rules() != null)
            {
                // Reads the field directly because Rules() has just filled it if it was null.
                this.rulelist.RenderTo(e, nattr);
                if (!this.InitializedElements.Contains(e))
                    this.InitializedElements.Add(e);
                
            }
        }

        /// <summary>
        /// The cleared cache is rebuilt on the next EvaluateStylesOf call through Rules().
        /// </summary>
        internal virtual void InvalidateStyle()
        {
            this.OwnerDocument.SetModified(true);
            this.rulelist = null;
        }
    }
}
