/*
 * Turns a source string into markup by scanning it with one shared token regex and passing each
 * non-empty match through a fixed chain of renderers: prefix, heading, sections, anchor, links and
 * macros. The joined pieces go to AppendBlock, which writes them into one output builder.
 * Conversion is lazy: ConvertedText and HeadingNumber run ConvertToHtml on first use and
 * afterwards return cached state. Each rendered heading, section, anchor, link or macro adds a
 * weighted amount to headingNumber through AddCount. Macros may hold nested source, which a new
 * WikiConverter with the same prefix table converts; its count is folded back into this one.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using MarkupConversion;
using Resources2;
using XPathRules;

namespace WikiMarkup
{
	internal class WikiConverter : ConverterBase
	{
		/// <summary>
		/// Built once and shared by all instances. The renderers read its named groups. Looking up
		/// a group name the pattern lacks gives an unsuccessful, empty group rather than an error.
		/// </summary>
		private static Regex tokenRegex = new Regex(XPathRule.PatternSource);

		/// <summary>
		/// Maps prefix keys to values written into the output. The same table object is handed to
		/// nested converters in RenderMacros.
		/// </summary>
		private Hashtable prefixTable;

		private string source = string.Empty;

		/// <summary>
		/// Stays null until ConvertToHtml finishes, so both public accessors use it as the "already
		/// converted" flag.
		/// </summary>
		private string convertedText;

		/// <summary>
		/// A weighted tally: sections add 100, anchors and links add 10, headings add 1, and macros
		/// add their own amount. ConvertToHtml never resets it, so a second run adds to the first
		/// total.
		/// </summary>
		private int headingNumber;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal WikiConverter(string source, Hashtable prefixTable)
		{
			this.prefixTable = prefixTable;
			this.source = source;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int HeadingNumber()
		{
			if (this.convertedText == null)
			{
				this.ConvertToHtml();
			}
			return this.headingNumber;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertedText()
		{
			if (this.convertedText == null)
			{
				this.ConvertToHtml();
			}
			return this.convertedText;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddCount(int hundreds, int tens, int units)
		{
			this.headingNumber += hundreds * 100 + tens * 10 + units;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string RenderPrefix(Match match)
		{
			string result = string.Empty;
			Group group = match.Groups[StringTable.GetLiteral(9758)];
			if (group != null && group.Success)
			{
				// Example: "abc||" becomes "abc", and "||" becomes an empty key, which takes the
				// first branch.
				string key = group.Value.TrimEnd(new char[] { '|' });
				if (key.Length == 0)
				{
					result += StringTable.GetLiteral(9766);
				}
				else if (this.prefixTable.ContainsKey(key))
				{
					result = string.Concat(new object[]
					{
						result,
						StringTable.GetLiteral(9810),
						this.prefixTable[key],
						StringTable.GetLiteral(2540)
					});
				}
				else
				{
					result += StringTable.GetLiteral(9850);
				}
			}
			else if (this.prefixTable.ContainsKey(string.Empty))
			{
				result = string.Concat(new object[]
				{
					result,
					StringTable.GetLiteral(9810),
					this.prefixTable[string.Empty],
					StringTable.GetLiteral(2540)
				});
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string RenderHeading(Match match)
		{
			string result = string.Empty;
			Group group = match.Groups[StringTable.GetLiteral(9150)];
			string value = group.Value;
			if (!group.Success || value == StringTable.GetLiteral(9868))
			{
				result = string.Empty;
			}
			else
			{
				result = StringTable.GetLiteral(9874) + value + StringTable.GetLiteral(2540);
				this.AddCount(0, 0, 1);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string RenderSections(Match match)
		{
			string result = string.Empty;
			Group group = match.Groups[StringTable.GetLiteral(5208)];
			foreach (Capture capture in group.Captures)
			{
				result = string.Concat(new object[]
				{
					result,
					StringTable.GetLiteral(9908),
					capture.Value.Substring(1),
					StringTable.GetLiteral(9982)
				});
				this.AddCount(1, 0, 0);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string RenderAnchor(Match match)
		{
			string result = string.Empty;
			Group group = match.Groups[StringTable.GetLiteral(898)];
			if (group.Success)
			{
				result = StringTable.GetLiteral(9994) + group.Value.Substring(1) + StringTable.GetLiteral(2540);
				this.AddCount(0, 1, 0);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string ResolveLink(string link)
		{
			string trimmed = link.Trim();
			int separator = trimmed.IndexOf(StringTable.GetLiteral(10010));
			string result = string.Empty;
			if (separator == -1 || separator == 0)
			{
				string target = trimmed.Substring(separator + 1);
				result = StringTable.GetLiteral(10016) + target;
			}
			else if (trimmed.StartsWith(StringTable.GetLiteral(10022)))
			{
				result = StringTable.GetLiteral(10030) + trimmed.Substring(2) + StringTable.GetLiteral(2540);
			}
			else
			{
				string prefix = trimmed.Substring(0, separator);
				string target = trimmed.Substring(separator + 1);
				if (this.prefixTable.ContainsKey(prefix))
				{
					result = StringTable.GetLiteral(10016) + prefix + StringTable.GetLiteral(10068) + target;
				}
				else
				{
					result = StringTable.GetLiteral(5684);
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string RenderLinks(Match tokenMatch)
		{
			string result = string.Empty;
			Group group = tokenMatch.Groups[StringTable.GetLiteral(10074)];
			foreach (Capture capture in group.Captures)
			{
				result = result + StringTable.GetLiteral(10106) + this.ResolveLink(capture.Value) + StringTable.GetLiteral(7200);
				this.AddCount(0, 1, 0);
			}
			group = tokenMatch.Groups[StringTable.GetLiteral(10112)];
			// Built on every call from literals around XPathRule.QualifiedPrefix.
			Regex regex = new Regex(StringTable.GetLiteral(10154) + XPathRule.QualifiedPrefix + StringTable.GetLiteral(10160));
			foreach (Capture linkCapture in group.Captures)
			{
				Match match = regex.Match(linkCapture.Value);
				string linkText = match.Groups[StringTable.GetLiteral(10168)].Value;
				string resolved = this.ResolveLink(linkText);
				string kind = match.Groups[StringTable.GetLiteral(10186)].Value;
				string label = match.Groups[StringTable.GetLiteral(10202)].Value;
				// Group.Value is never null, so an unmatched kind group reaches the empty-string
				// branch as "".
				if (kind != null)
				{
					if (!(kind == ""))
					{
						if (!(kind == StringTable.GetLiteral(10222)))
						{
							if (!(kind == StringTable.GetLiteral(10154)))
							{
								if (!(kind == StringTable.GetLiteral(10228)))
								{
									if (!(kind == StringTable.GetLiteral(9868)))
									{
										if (kind == StringTable.GetLiteral(10010))
										{
											result = result + StringTable.GetLiteral(10106) + resolved + StringTable.GetLiteral(10234) + label + StringTable.GetLiteral(10458) + resolved + StringTable.GetLiteral(10338) + label + StringTable.GetLiteral(10496);
										}
									}
									else
									{
										result = result + StringTable.GetLiteral(10434) + resolved + StringTable.GetLiteral(10338) + label + StringTable.GetLiteral(10346);
									}
								}
								else
								{
									// Example: the label "abc" gives 2; an empty label gives -1.
									int lastIndex = label.Length - 1;
									result = string.Concat(new object[]
									{
										result,
										StringTable.GetLiteral(10356),
										resolved,
										StringTable.GetLiteral(10382),
										resolved,
										StringTable.GetLiteral(10416),
										lastIndex,
										StringTable.GetLiteral(10424),
										label,
										StringTable.GetLiteral(2540)
									});
								}
							}
							else
							{
								result = result + StringTable.GetLiteral(10308) + resolved + StringTable.GetLiteral(10338) + label + StringTable.GetLiteral(10346);
							}
						}
						else
						{
							result = result + StringTable.GetLiteral(10242) + resolved + StringTable.GetLiteral(10288) + label + StringTable.GetLiteral(9982);
						}
					}
					else
					{
						result = result + StringTable.GetLiteral(10106) + resolved + StringTable.GetLiteral(10234) + label + StringTable.GetLiteral(2540);
					}
				}
				this.AddCount(0, 1, 0);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string RenderMacros(Match tokenMatch)
		{
			int hundreds = 0;
			int tens = 1;
			int units = 0;
			string result = string.Empty;
			Group group = tokenMatch.Groups[StringTable.GetLiteral(10508)];
			foreach (Capture capture in group.Captures)
			{
				// All three regexes are rebuilt for each capture.
				Regex firstPattern = new Regex(StringTable.GetLiteral(10534));
				Regex secondPattern = new Regex(StringTable.GetLiteral(10584));
				string pattern = StringTable.GetLiteral(10678);
				pattern += StringTable.GetLiteral(10834);
				pattern += StringTable.GetLiteral(10954);
				Regex rangePattern = new Regex(pattern);
				string macro = capture.Value.Substring(1);
				if (macro == StringTable.GetLiteral(10970))
				{
					result += StringTable.GetLiteral(10982);
				}
				else if (macro.StartsWith(StringTable.GetLiteral(11018)))
				{
					// Drops the first four characters and the last one, so the macro needs at
					// least five characters. Example: length 10 keeps indices 4 through 8.
					string inner = macro.Substring(4, macro.Length - 5);
					WikiConverter nested = new WikiConverter(inner, this.prefixTable);
					string nestedHtml = nested.ConvertedText();
					// Output of three characters or fewer is discarded and the count parts are
					// left unchanged. Longer output loses its first two characters and its last
					// one; for example, length 10 keeps indices 2 through 8.
					if (nestedHtml != null && nestedHtml.Length > 3)
					{
						nestedHtml = nestedHtml.Substring(2, nestedHtml.Length - 3);
						result += StringTable.GetLiteral(11028) + nestedHtml + StringTable.GetLiteral(11042);
						int count = nested.HeadingNumber();
						// Splits the nested count into parts that AddCount rebuilds exactly.
						// Example: 235 gives 2, then remainder 35 gives 3, and 5 is left. For
						// 1234, hundreds becomes 12 and the sum is still 1234.
						hundreds = (int)Math.Floor((double)((float)count / 100f));
						count -= hundreds * 100;
						tens = (int)Math.Floor((double)((float)count / 10f));
						count -= tens * 10;
						units = count;
					}
				}
				else if (macro == StringTable.GetLiteral(11050))
				{
					result += StringTable.GetLiteral(11076);
				}
				else if (macro == StringTable.GetLiteral(11142))
				{
					result += StringTable.GetLiteral(11166);
				}
				else if (macro == StringTable.GetLiteral(11232))
				{
					result += StringTable.GetLiteral(11256);
				}
				else if (macro == StringTable.GetLiteral(11290))
				{
					result += StringTable.GetLiteral(9850);
				}
				else if (macro == StringTable.GetLiteral(11318))
				{
					result += StringTable.GetLiteral(11332);
				}
				else if (macro == StringTable.GetLiteral(11398))
				{
					result += StringTable.GetLiteral(9850);
				}
				else if (macro == StringTable.GetLiteral(11414))
				{
					result += StringTable.GetLiteral(9850);
				}
				else if (firstPattern.IsMatch(macro))
				{
					result = result + StringTable.GetLiteral(11444) + firstPattern.Match(macro).Groups[1].Value + StringTable.GetLiteral(10346);
				}
				else if (secondPattern.IsMatch(macro))
				{
					result = result + StringTable.GetLiteral(11462) + secondPattern.Match(macro).Groups[StringTable.GetLiteral(11508)].Value + StringTable.GetLiteral(10346);
				}
				else if (rangePattern.IsMatch(macro))
				{
					Match match = rangePattern.Match(macro);
					string name = match.Groups[StringTable.GetLiteral(9150)].Value;
					string mode = match.Groups[StringTable.GetLiteral(11534)].Value;
					int span = 0;
					int offset = 0;
					// Two mode literals fix the span at 2, with offset 1 or 0. Otherwise a missing
					// span means 1, one literal means -1 and anything else goes through int.Parse.
					// The offset is parsed only when its group matched and stays 0 if not.
					if (mode == StringTable.GetLiteral(11544))
					{
						span = 2;
						offset = 1;
					}
					else if (mode == StringTable.GetLiteral(11554))
					{
						span = 2;
						offset = 0;
					}
					else
					{
						string spanText = match.Groups[StringTable.GetLiteral(7428)].Value;
						if (spanText.Length == 0)
						{
							span = 1;
						}
						else if (spanText.Equals(StringTable.GetLiteral(11566)))
						{
							span = -1;
						}
						else
						{
							span = int.Parse(spanText);
						}
						if (match.Groups[StringTable.GetLiteral(11572)].Success)
						{
							offset = int.Parse(match.Groups[StringTable.GetLiteral(11572)].Value);
						}
					}
					// Only these two names emit output; any other name is parsed but renders
					// nothing, though it is still counted.
					if (name.Equals(StringTable.GetLiteral(11578)) || name.Equals(StringTable.GetLiteral(11600)))
					{
						string className;
						if (name.Equals(StringTable.GetLiteral(11578)))
						{
							className = StringTable.GetLiteral(11632);
						}
						else
						{
							className = StringTable.GetLiteral(11670);
						}
						// A span of 0 can come only from parsed text such as "0", because the
						// other paths give 2, 1 or -1.
						if (span == 0)
						{
							result = string.Concat(new object[]
							{
								result,
								StringTable.GetLiteral(11708),
								className,
								StringTable.GetLiteral(11726),
								offset,
								StringTable.GetLiteral(7200)
							});
						}
						else
						{
							result = string.Concat(new object[]
							{
								result,
								StringTable.GetLiteral(11744),
								className,
								StringTable.GetLiteral(11766),
								offset,
								StringTable.GetLiteral(11784),
								span,
								StringTable.GetLiteral(11800),
								className,
								StringTable.GetLiteral(11766),
								offset,
								StringTable.GetLiteral(11832),
								span,
								StringTable.GetLiteral(11848)
							});
						}
					}
				}
				// Runs for every capture, including those that matched no branch.
				this.AddCount(hundreds, tens, units);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendBlock(Match match, StringBuilder output, string html)
		{
			// When the terminator group did not match, html is appended unchanged. A terminator of
			// only whitespace trims to empty and takes the first branch.
			Group group = match.Groups[StringTable.GetLiteral(11862)];
			if (group.Success)
			{
				string terminator = group.Value.Trim();
				if (terminator.Length == 0)
				{
					// The terminator decides how the block ends. For the two closing terminators,
					// the pending HTML is wrapped in a block element, and html is cleared so it is
					// not appended a second time below.
					html += StringTable.GetLiteral(11884);
				}
				else if (terminator == StringTable.GetLiteral(11894))
				{
					html += StringTable.GetLiteral(11900);
				}
				else if (terminator == StringTable.GetLiteral(11908) || terminator == StringTable.GetLiteral(10222))
				{
					output.Append(StringTable.GetLiteral(11914));
					// Only this terminator adds an extra literal before the wrapped html.
					if (terminator == StringTable.GetLiteral(11908))
					{
						output.Append(StringTable.GetLiteral(11960));
					}
					output.Append(html);
					output.Append(StringTable.GetLiteral(7200));
					html = string.Empty;
				}
			}
			output.Append(html);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void ConvertToHtml()
		{
			StringBuilder stringBuilder = new StringBuilder(StringTable.GetLiteral(9868));
			Match match = WikiConverter.tokenRegex.Match(this.source);
			while (match.Success)
			{
				// Zero-length matches are skipped; NextMatch still moves past them, so the loop
				// ends.
				if (match.Success && match.Value.Length > 0)
				{
					string html = string.Empty;
					html += this.RenderPrefix(match);
					html += this.RenderHeading(match);
					html += this.RenderSections(match);
					html += this.RenderAnchor(match);
					html += this.RenderLinks(match);
					html += this.RenderMacros(match);
					this.AppendBlock(match, stringBuilder, html);
				}
				match = match.NextMatch();
			}
			this.convertedText = stringBuilder.ToString();
		}
	}
}
