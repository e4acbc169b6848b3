using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml;
using ContentParsing;
using EldaLix.SVG;
using EldaLix.SVG.Document;
using Headers.Parsing;
using LinkParsing;
using ReferenceCollections;
using ReferenceKeys;
using StylesheetParsing;
using Xunit;
using XPathRules;

namespace EldaLix.Tests
{
    /// <summary>
    /// Style sheets: which elements a rule's selectors pick, sheets imported from a linked
    /// sheet, and at-rules that are skipped. A declaration block is read through a pattern of the
    /// hidden string table, so with the placeholder table it holds nothing (and ends the sheet);
    /// where a rule must carry a value, the test gives it the declaration its block would hold.
    /// </summary>
    public class StyleSheetTests
    {
        private static void Declare(XPathRule rule, string name, string value)
        {
            SetField(rule, "names", new[] { name });
            SetField(rule, "propertyValues", new[] { value });
            SetField(rule, "priorities", new[] { string.Empty });
        }

        private static void SetField(XPathRule rule, string name, object value)
        {
            typeof(XPathRule).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(rule, value);
        }

        private static bool Selects(string selector, ParsedStylesheetReference sheet, XmlElement element)
        {
            string text = selector + " { fill: red }";
            XPathRule rule = XPathRule.Parse(ref text, sheet);
            Declare(rule, "fill", "red");
            ValueCollection values = new ValueCollection();
            rule.Render((SVGStyleable)element, values);
            return values.Contains("fill");
        }

        [Fact]
        public void SelectorsPickTheirElementsOfALoadedDocument()
        {
            SVGDocument document = new SVGDocument();
            document.LoadXml("<svg xmlns='http://www.w3.org/2000/svg'><style id='s'/>"
                + "<g id='dial'><rect id='face' class='outsideedge big'/><g><circle id='hub' class='normal'/></g></g>"
                + "<rect id='plain' class='normal'/></svg>");
            ParsedStylesheetReference sheet = new ParsedStylesheetReference((LinkElement)document.GetElementById("s"));
            XmlElement face = document.GetElementById("face");
            XmlElement hub = document.GetElementById("hub");
            XmlElement plain = document.GetElementById("plain");

            Assert.True(Selects(".big", sheet, face));
            Assert.False(Selects(".normal", sheet, face));
            Assert.True(Selects("#plain", sheet, plain));
            Assert.False(Selects("#plain", sheet, hub));
            Assert.True(Selects("#dial circle", sheet, hub));
            Assert.False(Selects("g rect", sheet, plain));
            Assert.True(Selects("svg > rect", sheet, plain));
            Assert.False(Selects("#dial > circle", sheet, hub));
        }

        [Fact]
        public void ImportInALinkedSheetStylesTheDocument()
        {
            string folder = Path.Combine(Path.GetTempPath(), "eldalix-css-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                File.WriteAllText(Path.Combine(folder, "main.css"), "@import \"sub.css\";\n.x { }");
                File.WriteAllText(Path.Combine(folder, "sub.css"), ".y { } ");
                string file = Path.Combine(folder, "doc.svg");
                File.WriteAllText(file, "<?xml version='1.0'?>\n<?xml-stylesheet type=\"text/css\" href=\"main.css\"?>\n"
                    + "<svg xmlns='http://www.w3.org/2000/svg'><rect id='r' class='y' width='10' height='10'/></svg>");
                SVGDocument document = new SVGDocument();
                document.Load(file);

                ParsedStylesheetReference main = (ParsedStylesheetReference)((ReferenceCollection)document.GetStylesheetLinks())[0];
                UriLink import = Assert.IsType<UriLink>(main.GetRules().GetItem(0));
                ParsedStylesheetReference sub = (ParsedStylesheetReference)import.GetStyleSheet();
                Assert.Equal(new Uri(Path.Combine(folder, "sub.css")), sub.Href);
                Declare((XPathRule)sub.GetRules().GetItem(0), "fill", "#0000ff");

                SVGTransformableElement rect = (SVGTransformableElement)document.GetElementById("r");
                Assert.Equal(System.Drawing.Color.Blue.ToArgb(), rect.GetPaintValues().GetFill().RgbColor.GDIColor.ToArgb());
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public async Task UnknownAtRulesAreSkippedAndParsingEnds()
        {
            SVGDocument document = new SVGDocument();
            document.LoadXml("<svg xmlns='http://www.w3.org/2000/svg'>"
                + "<style id='s'>@foo bar; @unknown { x { y } } #r { } { stray } .z { }</style>"
                + "<style id='open'>@foo</style><rect id='r'/></svg>");

            ParsedRuleList rules = null;
            ParsedRuleList open = null;
            Task parsing = Task.Run(() =>
            {
                rules = (ParsedRuleList)new ParsedStylesheetReference((LinkElement)document.GetElementById("s")).GetRules();
                open = (ParsedRuleList)new ParsedStylesheetReference((LinkElement)document.GetElementById("open")).GetRules();
            });
            Assert.Same(parsing, await Task.WhenAny(parsing, Task.Delay(TimeSpan.FromSeconds(10))));

            Assert.Equal(1, rules.Count);
            XPathRule rule = Assert.IsType<XPathRule>(rules.GetItem(0));
            Declare(rule, "fill", "red");
            ValueCollection values = new ValueCollection();
            rules.Render((SVGStyleable)document.GetElementById("r"), values);
            Assert.True(values.Contains("fill"));
            Assert.Equal(0, open.Count);
        }
    }
}
