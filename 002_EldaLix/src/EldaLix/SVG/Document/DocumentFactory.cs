using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace EldaLix.SVG.Document
{
    /// <summary>
    /// Creates documents from files and text, and makes element ids unique.
    /// </summary>
    public static class DocumentFactory
    {
        /// <summary>
        /// Creates an empty document, ready for Load or LoadXml.
        /// </summary>
        /// <returns>The document.</returns>
        public static SVGDocument CreateDocument()
        {
            return new SVGDocument();
        }

        /// <summary>
        /// Creates a document from a file path or address. A relative path is taken from the
        /// application directory.
        /// </summary>
        /// <param name="path">The file path or address.</param>
        /// <returns>The loaded document.</returns>
        public static SVGDocument Create(string path)
        {
            return CreateFromFile(path);
        }

        /// <summary>
        /// Loads a document from a file path or address. A relative path is taken from the
        /// application directory.
        /// </summary>
        /// <param name="path">The file path or address.</param>
        /// <returns>The loaded document.</returns>
        public static SVGDocument Load(string path)
        {
            return CreateFromFile(path);
        }

        /// <summary>
        /// Creates a document from a file path or address. The document raises LoadError and the
        /// exception is passed on when the file cannot be read or parsed.
        /// </summary>
        /// <param name="path">The file path or address.</param>
        /// <returns>The loaded document.</returns>
        public static SVGDocument CreateFromFile(string path)
        {
            SVGDocument document = CreateDocument();
            document.Load(path);
            return document;
        }

        /// <summary>
        /// Creates a document from SVG text. The document raises LoadError and the exception is
        /// passed on when the text cannot be parsed.
        /// </summary>
        /// <param name="text">The SVG text.</param>
        /// <returns>The loaded document.</returns>
        public static SVGDocument CreateFromString(string text)
        {
            SVGDocument document = CreateDocument();
            document.LoadXml(text);
            return document;
        }

        /// <summary>
        /// Returns an id that no other element under <paramref name="scope"/> (the scope itself
        /// included) carries. The proposed id is kept when it is free; otherwise the trailing
        /// digits are cut off and the smallest number from 1 up that gives a free id is appended,
        /// so "rect" becomes "rect1" and "rect4" becomes "rect1" or the next free number.
        /// </summary>
        /// <param name="scope">The element whose subtree must not hold the id; with null, the
        /// document of <paramref name="element"/> is searched.</param>
        /// <param name="id">The proposed id.</param>
        /// <param name="element">The element that will carry the id; its own current id does not
        /// count as taken.</param>
        /// <returns>The unique id.</returns>
        public static string CreateUniqueId(SVGElement scope, string id, SVGElement element)
        {
            HashSet<string> taken = CollectIds(scope, element);
            string proposed = id == null ? string.Empty : id.Trim();
            if (proposed.Length > 0 && !taken.Contains(proposed))
            {
                return proposed;
            }

            string stem = proposed.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
            if (stem.Length == 0 && element != null)
            {
                // An id made only of digits, or none at all, takes the element's name as its stem.
                stem = element.LocalName;
            }

            int number = 1;
            string candidate = stem + number.ToString(CultureInfo.InvariantCulture);
            while (taken.Contains(candidate))
            {
                number++;
                candidate = stem + number.ToString(CultureInfo.InvariantCulture);
            }
            return candidate;
        }

        /// <summary>
        /// The ids carried by the elements of the scope, leaving out <paramref name="element"/>.
        /// </summary>
        private static HashSet<string> CollectIds(SVGElement scope, SVGElement element)
        {
            HashSet<string> ids = new HashSet<string>();
            XmlNode root = scope;
            if (root == null && element != null && element.OwnerDocument != null)
            {
                root = element.OwnerDocument.DocumentElement;
            }
            if (root == null)
            {
                return ids;
            }

            Stack<XmlNode> pending = new Stack<XmlNode>();
            pending.Push(root);
            while (pending.Count > 0)
            {
                XmlNode node = pending.Pop();
                XmlElement current = node as XmlElement;
                if (current == null)
                {
                    continue;
                }
                if (current != element && current.HasAttribute("id"))
                {
                    ids.Add(current.GetAttribute("id").Trim());
                }
                for (XmlNode child = current.FirstChild; child != null; child = child.NextSibling)
                {
                    if (child is XmlElement)
                    {
                        pending.Push(child);
                    }
                }
            }
            return ids;
        }
    }
}
