// Stand-in for FastColoredTextBox (stubs/FastColoredTextBox): the highlighter that sets styles
// and folding markers on the text box's text, and answers its auto-indent questions; written
// from the calls of 011's text editors.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Xml;

namespace FastColoredTextBoxNS
{
	/// <summary>The language the text box highlights; Custom is left to a derived highlighter.</summary>
	public enum Language
	{
		Custom
	}

	/// <summary>
	/// Sets the styles and folding markers on a range, from a language or from a syntax
	/// descriptor (XML), and decides the indentation of lines.
	/// </summary>
	public class SyntaxHighlighter : IDisposable
	{
		public readonly Style BlueStyle = new TextStyle(Brushes.Blue, null, FontStyle.Regular);
		public readonly Style BoldStyle = new TextStyle(null, null, FontStyle.Bold);
		public readonly Style GrayStyle = new TextStyle(Brushes.Gray, null, FontStyle.Regular);
		public readonly Style MagentaStyle = new TextStyle(Brushes.Magenta, null, FontStyle.Regular);
		public readonly Style GreenStyle = new TextStyle(Brushes.Green, null, FontStyle.Italic);
		public readonly Style BrownStyle = new TextStyle(Brushes.Brown, null, FontStyle.Italic);

		/// <summary>The descriptors read so far, by the name they were read under.</summary>
		protected readonly Dictionary<string, SyntaxDescriptor> descByXMLfileNames = new Dictionary<string, SyntaxDescriptor>();

		/// <summary>No built-in language is held here: a derived class highlights Language.Custom.</summary>
		public virtual void HighlightSyntax(Language language, Range range)
		{
		}

		/// <summary>Highlights range with the descriptor in the XML file (read once, then cached).</summary>
		public virtual void HighlightSyntax(string XMLdescriptionFile, Range range)
		{
			SyntaxDescriptor desc;
			if (!descByXMLfileNames.TryGetValue(XMLdescriptionFile, out desc))
			{
				XmlDocument xml = new XmlDocument();
				xml.Load(XMLdescriptionFile);
				desc = descByXMLfileNames[XMLdescriptionFile] = ParseXmlDescription(xml);
			}
			HighlightSyntax(desc, range);
		}

		/// <summary>Clears the descriptor's styles, then sets them by its rules and its folding markers.</summary>
		public virtual void HighlightSyntax(SyntaxDescriptor desc, Range range)
		{
			range.ClearStyle(desc.Styles.ToArray());
			foreach (SyntaxDescriptor.Rule rule in desc.Rules)
				range.SetStyle(rule.Style, rule.Regex);
			range.ClearFoldingMarkers();
			foreach (SyntaxDescriptor.Folding f in desc.Foldings)
				range.SetFoldingMarkers(f.Start, f.Finish, f.Options);
		}

		/// <summary>
		/// Reads a descriptor: &lt;style name color backColor fontStyle/&gt;,
		/// &lt;rule style options&gt;regex&lt;/rule&gt; and &lt;folding start finish options/&gt;
		/// elements under the root.
		/// </summary>
		public static SyntaxDescriptor ParseXmlDescription(XmlDocument doc)
		{
			SyntaxDescriptor desc = new SyntaxDescriptor();
			Dictionary<string, Style> styles = new Dictionary<string, Style>();
			foreach (XmlElement e in doc.DocumentElement.GetElementsByTagName("style"))
			{
				Brush fore = e.HasAttribute("color") ? new SolidBrush(ColorTranslator.FromHtml(e.GetAttribute("color"))) : null;
				Brush back = e.HasAttribute("backColor") ? new SolidBrush(ColorTranslator.FromHtml(e.GetAttribute("backColor"))) : null;
				FontStyle fs = e.HasAttribute("fontStyle") ? (FontStyle)Enum.Parse(typeof(FontStyle), e.GetAttribute("fontStyle")) : FontStyle.Regular;
				desc.Styles.Add(styles[e.GetAttribute("name")] = new TextStyle(fore, back, fs));
			}
			foreach (XmlElement e in doc.DocumentElement.GetElementsByTagName("rule"))
				desc.Rules.Add(new SyntaxDescriptor.Rule { Style = styles[e.GetAttribute("style")], Regex = new Regex(e.InnerText, ParseOptions(e) | RegexOptions.Multiline) });
			foreach (XmlElement e in doc.DocumentElement.GetElementsByTagName("folding"))
				desc.Foldings.Add(new SyntaxDescriptor.Folding { Start = e.GetAttribute("start"), Finish = e.GetAttribute("finish"), Options = ParseOptions(e) });
			return desc;
		}

		static RegexOptions ParseOptions(XmlElement e)
		{
			return e.HasAttribute("options") ? (RegexOptions)Enum.Parse(typeof(RegexOptions), e.GetAttribute("options")) : RegexOptions.None;
		}

		/// <summary>
		/// Asked for each line whose indentation the text box sets; sender is the text box. No
		/// built-in language is held here, so the base changes nothing.
		/// </summary>
		public virtual void AutoIndentNeeded(object sender, AutoIndentEventArgs args)
		{
		}

		public virtual void Dispose()
		{
		}
	}

	/// <summary>Styles, regex rules and folding markers read from an XML description.</summary>
	public class SyntaxDescriptor
	{
		public class Rule
		{
			public Style Style;
			public Regex Regex;
		}

		public class Folding
		{
			public string Start;
			public string Finish;
			public RegexOptions Options;
		}

		public readonly List<Style> Styles = new List<Style>();
		public readonly List<Rule> Rules = new List<Rule>();
		public readonly List<Folding> Foldings = new List<Folding>();
	}

	/// <summary>
	/// The question asked for a line's indentation: Shift moves this line, ShiftNextLines the
	/// lines after it, both in spaces, counted from the block the previous line opens.
	/// </summary>
	public class AutoIndentEventArgs : EventArgs
	{
		public AutoIndentEventArgs(int iLine, string lineText, string prevLineText, int tabLength)
		{
			this.iLine = iLine;
			LineText = lineText;
			PrevLineText = prevLineText;
			TabLength = tabLength;
		}

		public int iLine { get; private set; }
		public string LineText { get; private set; }
		public string PrevLineText { get; private set; }
		public int TabLength { get; private set; }
		public int Shift { get; set; }
		public int ShiftNextLines { get; set; }
	}
}
