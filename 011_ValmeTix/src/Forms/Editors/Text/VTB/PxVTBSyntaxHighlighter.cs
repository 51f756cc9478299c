/*
 * Adds highlighting and auto-indent for FastColoredTextBox's Custom language, and passes other
 * languages to the base highlighter. The regexes are built once in the constructor and reused on
 * every pass. Each pass clears the six styles and the folding markers, then applies them again. An
 * XML syntax description, when one is used instead, is parsed once and cached under a single key.
 */
using System;
using System.Text.RegularExpressions;
using FastColoredTextBoxNS;
using System.Xml;

namespace ValmeTix.Forms.Editors.Text.VTB
{
	public class PxVTBSyntaxHighlighter : SyntaxHighlighter
	{
		#region Protected Fields

		protected Regex _reBrownStyle;
		protected Regex _reGrayStyle;
		protected Regex _reGreenStyle;
		protected Regex _reMagentaStyle;
		protected Regex _reBoldStyle;
		protected Regex _reBlueStyle;

		#endregion

		#region Constructors

		public PxVTBSyntaxHighlighter()
		{
			// Non-greedy, so the two literals in "a" + "b" are matched separately, not as one
			// span.
			_reBrownStyle = new Regex(@""".*?""", RegexOptions.Compiled);
			// Multiline makes $ match at every line end, so these comment patterns stop at the end
			// of their own line.
			_reGrayStyle = new Regex(@"'///.*$", RegexOptions.Multiline | RegexOptions.Compiled);
			_reGreenStyle = new Regex(@"'.*$", RegexOptions.Multiline | RegexOptions.Compiled);
			_reMagentaStyle = new Regex(@"\b\d+[\.]?\d*([eE]\-?\d+)?\b");
			// Only the named group range takes the style, e.g. Foo in "Class Foo".
			_reBoldStyle = new Regex(@"\b(Class|Structure|Enum|Interface)[ ]+(?<range>\w+?)\b", RegexOptions.IgnoreCase | RegexOptions.Compiled);
			_reBlueStyle = new Regex(@"\b(as|Char|else|Endfunction|Endselect|EndIf|False|For|Function|GoSub|GoTo|If|Long|Loop|Next|return|Select|Then|To|True|While)\b|(#Const|#Else|#ElseIf|#End|#If|#Region|#EndRegion)\b", RegexOptions.IgnoreCase | RegexOptions.Compiled);
		}

		#endregion

		#region Override Methods
		public override void HighlightSyntax(Language language, Range range)
		{
			if (language == Language.Custom)
				VTBSyntaxHighlight(range);
			else
				base.HighlightSyntax(language, range);
		}
		/// <summary>
		/// The argument is XML text, not a file name. The first call caches its descriptor under
		/// the fixed key "Project", and later calls use that descriptor and ignore their argument.
		/// Malformed XML makes LoadXml throw.
		/// </summary>
		public override void HighlightSyntax(string XMLdescriptionFile, Range range)
		{
			SyntaxDescriptor desc = null;
			if (descByXMLfileNames.ContainsKey("Project"))
				desc = descByXMLfileNames["Project"];
			else
			{
				XmlDocument xml = new XmlDocument();
				xml.LoadXml(XMLdescriptionFile);
				desc = ParseXmlDescription(xml);
				descByXMLfileNames["Project"] = desc;
			}
			base.HighlightSyntax(desc, range);
		}

		public virtual SyntaxDescriptor FindSyntaxDescriptor(string name)
		{
			if (!descByXMLfileNames.ContainsKey(name))
				return null;
			return descByXMLfileNames[name];
		}

		public virtual void VTBSyntaxHighlight(Range range)
		{
			//clear style of changed range
			range.tb.CommentPrefix = "'";
			range.tb.LeftBracket = '(';
			range.tb.RightBracket = ')';
			range.tb.LeftBracket2 = '\x0';
			range.tb.RightBracket2 = '\x0';
			// Clearing first keeps styles from the last pass off text that no longer matches.
			range.ClearStyle(
				BrownStyle, GrayStyle, GreenStyle, MagentaStyle, BoldStyle, BlueStyle);

			//string highlighting
			range.SetStyle(BrownStyle, _reBrownStyle);
			//comment highlighting
			range.SetStyle(GrayStyle, _reGrayStyle);
			range.SetStyle(GreenStyle, _reGreenStyle);
			//number highlighting
			range.SetStyle(MagentaStyle, _reMagentaStyle);
			//class name highlighting
			range.SetStyle(BoldStyle, _reBoldStyle);
			//keyword highlighting
			range.SetStyle(BlueStyle, _reBlueStyle);

			//clear folding markers
			range.ClearFoldingMarkers();

			//set folding markers

			range.SetFoldingMarkers(@"\b(Sub|Function)[ \t]+[^\s']+", @"\b(EndSub|EndFunction)\b", RegexOptions.IgnoreCase | RegexOptions.Compiled);

			range.SetFoldingMarkers(@"#Region\b", @"#End\s+Region\b", RegexOptions.IgnoreCase | RegexOptions.Compiled);
		}

		public override void AutoIndentNeeded(object sender, AutoIndentEventArgs args)
		{
			FastColoredTextBox tb = sender as FastColoredTextBox;
			if (tb.Language == Language.Custom)
			{
				VTBAutoIndentNeeded(sender, args);
				return;
			}
			base.AutoIndentNeeded(sender, args);
		}

		/// <summary>
		/// Rules are tried in order and the first match wins. "If a Then b" (a statement, not a
		/// comment, after Then) is passed over by the first rule and opens no block.
		/// </summary>
		public virtual void VTBAutoIndentNeeded(object sender, AutoIndentEventArgs args)
		{
			// Opens a block: "If a Then" or "While x" indents the lines after it one tab, and the
			// current line stays put.
			if (Regex.IsMatch(args.LineText, @"^\s*(If|While|For|Do|Select)\b(?!.*\bThen\b\s*[^\s'])", RegexOptions.IgnoreCase))
			{
				args.ShiftNextLines = args.TabLength;
				return;
			}
			// Closers move this line and the lines after it back one tab. "End If" and "End
			// Function" match through End, and this rule must stay above the Function rule, which
			// would indent after them.
			if (Regex.IsMatch(args.LineText, @"^\s*(EndFunction|End|Endselect|EndIf|Next|Loop)\b", RegexOptions.IgnoreCase))
			{
				args.Shift = -args.TabLength;
				args.ShiftNextLines = -args.TabLength;
				return;
			}
			if (Regex.IsMatch(args.LineText, @"\b(Function)\b", RegexOptions.IgnoreCase))
			{
				args.ShiftNextLines = args.TabLength;
				return;
			}
			// One-line forms such as "If a Then b" or "ElseIf a Then b" stop here with no shift,
			// so the Else rule does not move them.
			if (Regex.IsMatch(args.LineText, @"\b(Then)\s*\S+", RegexOptions.IgnoreCase))
			{
				return;
			}
			// Only this line moves back, so the branch body keeps the block's indent.
			if (Regex.IsMatch(args.LineText, @"^\s*(Else|ElseIf|Case)\b", RegexOptions.IgnoreCase))
			{
				args.Shift = -args.TabLength;
				return;
			}
			// A previous line ending in _ indents this line one tab. This is reached only when no
			// rule above matched.
			if (args.PrevLineText.TrimEnd().EndsWith("_"))
				args.Shift = args.TabLength;
		}
		#endregion
	}
}
