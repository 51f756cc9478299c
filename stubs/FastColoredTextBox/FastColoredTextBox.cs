// Stand-in for FastColoredTextBox (stubs/FastColoredTextBox): a small text box control written
// from the calls of 011's text editors. It holds lines, draws them with the styles set on ranges,
// folds blocks between markers, indents, comments lines and raises its text-changed events.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace FastColoredTextBoxNS
{
	/// <summary>The actions DoAction carries out.</summary>
	public enum FCTBAction
	{
		/// <summary>Comments the selected lines with CommentPrefix, or uncomments them when all are commented.</summary>
		CommentSelected
	}

	/// <summary>Tells which lines a change of the text touched.</summary>
	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(Range changedRange)
		{
			ChangedRange = changedRange;
		}

		public Range ChangedRange { get; private set; }
	}

	/// <summary>
	/// A text box drawn by itself on a scrolling UserControl: lines of text, each character with a
	/// set of styles (the styles registered with AddStyle, at most 32), folding markers per line,
	/// a selection, a gutter with line numbers and fold boxes, keyboard and mouse editing.
	/// After each change the SyntaxHighlighter highlights the whole text again.
	/// </summary>
	public class FastColoredTextBox : UserControl
	{
		#region Line

		class Line
		{
			public readonly StringBuilder Text = new StringBuilder();
			public readonly List<int> Masks = new List<int>();
			public string FoldStart;
			public string FoldEnd;
			public bool Collapsed;

			public void Insert(int at, string text, IEnumerable<int> masks)
			{
				Text.Insert(at, text);
				Masks.InsertRange(at, masks ?? new int[text.Length]);
			}

			public void Remove(int from, int count)
			{
				Text.Remove(from, count);
				Masks.RemoveRange(from, count);
			}
		}

		#endregion

		#region Fields

		readonly List<Line> lines = new List<Line> { new Line() };
		/// <summary>
		/// Holds up to 32 styles here, one for each bit of a character's mask, so AddStyle throws
		/// only when a 33rd distinct style arrives; the library's FastColoredTextBox keeps 16
		/// styles and throws once they run out.
		/// </summary>
		readonly Style[] styles = new Style[32];
		readonly List<int> visibleLines = new List<int> { 0 };
		readonly Dictionary<FontStyle, Font> fonts = new Dictionary<FontStyle, Font>();
		readonly Range selection;
		readonly Timer delayedTimer = new Timer();
		readonly TextStyle defaultStyle = new TextStyle(null, null, FontStyle.Regular);
		static readonly Brush selectionBrush = new SolidBrush(Color.FromArgb(180, 210, 255));
		Range delayedRange;
		Brush foreBrush;
		SyntaxHighlighter syntaxHighlighter;
		string descriptionFile;
		bool showLineNumbers = true;
		bool dragging;
		internal AutocompleteMenu autocompleteMenu;

		#endregion

		#region Events

		/// <summary>Raised after every change of the text, once it is highlighted.</summary>
		public new event EventHandler<TextChangedEventArgs> TextChanged;

		/// <summary>Raised once typing has paused for a short while after changes.</summary>
		public event EventHandler<TextChangedEventArgs> TextChangedDelayed;

		#endregion

		#region Constructors

		public FastColoredTextBox()
		{
			selection = new Range(this);
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint
				| ControlStyles.Selectable | ControlStyles.ResizeRedraw, true);
			BackColor = Color.White;
			ForeColor = Color.Black;
			Cursor = Cursors.IBeam;
			AutoScroll = true;
			// AutoIndent is left false here because nothing sets it, whereas the library's
			// constructor turns it on, so Enter indents only when a caller sets it.
			TabLength = 4;
			CommentPrefix = "//";
			Font = new Font(FontFamily.GenericMonospace, 9.75f);
			syntaxHighlighter = new SyntaxHighlighter();
			delayedTimer.Interval = 100;
			delayedTimer.Tick += (s, e) =>
			{
				delayedTimer.Stop();
				if (TextChangedDelayed != null)
					TextChangedDelayed(this, new TextChangedEventArgs(delayedRange ?? Range));
			};
		}

		#endregion

		#region Public Properties

		public Language Language { get; set; }

		/// <summary>Enter indents the new line as the SyntaxHighlighter's AutoIndentNeeded says.</summary>
		public bool AutoIndent { get; set; }

		public bool ReadOnly { get; set; }

		public int TabLength { get; set; }

		/// <summary>The line comment prefix used by FCTBAction.CommentSelected and IsInComment.</summary>
		public string CommentPrefix { get; set; }

		/// <summary>The bracket pairs marked when the caret stands beside one; '\0' turns a pair off.</summary>
		public char LeftBracket { get; set; }
		public char RightBracket { get; set; }
		public char LeftBracket2 { get; set; }
		public char RightBracket2 { get; set; }

		public int CharWidth { get; private set; }
		public int CharHeight { get; private set; }

		/// <summary>Highlights the text after each change; setting it highlights the text again.</summary>
		public SyntaxHighlighter SyntaxHighlighter
		{
			get { return syntaxHighlighter; }
			set
			{
				syntaxHighlighter = value;
				OnTextChanged(Range);
			}
		}

		/// <summary>A syntax description handed to SyntaxHighlighter.HighlightSyntax instead of the Language.</summary>
		public string DescriptionFile
		{
			get { return descriptionFile; }
			set
			{
				descriptionFile = value;
				OnTextChanged(Range);
			}
		}

		public bool ShowLineNumbers
		{
			get { return showLineNumbers; }
			set
			{
				showLineNumbers = value;
				UpdateLayout();
			}
		}

		public int LinesCount
		{
			get { return lines.Count; }
		}

		/// <summary>A copy of the lines' text.</summary>
		public IList<string> Lines
		{
			get { return lines.ConvertAll(l => l.Text.ToString()).AsReadOnly(); }
		}

		/// <summary>The whole text.</summary>
		public Range Range
		{
			get { return new Range(this, 0, 0, GetLineLength(lines.Count - 1), lines.Count - 1); }
		}

		/// <summary>The selection (Start is the caret). Setting it copies the ends of the given range.</summary>
		public Range Selection
		{
			get { return selection; }
			set { selection.Set(value.Start, value.End); }
		}

		/// <summary>The text, lines separated by "\r\n". Setting it replaces all and puts the caret at the start.</summary>
		public override string Text
		{
			get { return Range.Text; }
			set
			{
				if (selection == null)
					return;
				lines.Clear();
				lines.Add(new Line());
				InsertAt(Place.Empty, value ?? string.Empty);
				selection.Set(Place.Empty, Place.Empty);
				OnTextChanged(Range);
			}
		}

		#endregion

		#region Public Methods

		/// <summary>Registers a style and returns its index; a style already registered keeps its index.</summary>
		public int AddStyle(Style style)
		{
			int i = GetStyleIndex(style);
			if (i >= 0)
				return i;
			i = Array.IndexOf(styles, null);
			if (i < 0)
				throw new InvalidOperationException("No more than 32 styles");
			styles[i] = style;
			return i;
		}

		public int GetLineLength(int iLine)
		{
			return lines[iLine].Text.Length;
		}

		/// <summary>Replaces the selection with text (lines separated by "\r\n", "\r" or "\n") and puts the caret after it.</summary>
		public void InsertText(string text)
		{
			if (ReadOnly)
				return;
			int first = ReplaceSelection(text);
			OnTextChanged(new Range(this, 0, first, GetLineLength(selection.Start.iLine), selection.Start.iLine));
		}

		public void DoAction(FCTBAction action)
		{
			if (action == FCTBAction.CommentSelected)
				CommentSelected();
		}

		/// <summary>Scrolls so that the caret is on screen.</summary>
		public void DoSelectionVisible()
		{
			int y = RowOf(selection.Start.iLine) * CharHeight;
			int x = GetCellColumn(selection.Start.iLine, selection.Start.iChar) * CharWidth;
			int sx = -AutoScrollPosition.X, sy = -AutoScrollPosition.Y;
			int width = ClientSize.Width - TextLeft;
			if (y < sy)
				sy = y;
			else if (y + CharHeight > sy + ClientSize.Height)
				sy = y + CharHeight - ClientSize.Height;
			if (x < sx)
				sx = Math.Max(0, x - 4 * CharWidth);
			else if (x + CharWidth > sx + width)
				sx = x + 4 * CharWidth - width;
			AutoScrollPosition = new Point(sx, sy);
			Invalidate();
		}

		/// <summary>Hides the lines of the block starting at iLine, down to its end marker.</summary>
		public void CollapseFoldingBlock(int iLine)
		{
			int end = FindFoldEnd(iLine);
			if (end < 0)
				return;
			lines[iLine].Collapsed = true;
			if (selection.Start.iLine > iLine && selection.Start.iLine <= end)
				selection.Set(new Place(0, iLine), new Place(0, iLine));
			UpdateLayout();
		}

		public void ExpandFoldedBlock(int iLine)
		{
			lines[iLine].Collapsed = false;
			UpdateLayout();
		}

		/// <summary>False for a line hidden in a collapsed block.</summary>
		public bool IsLineVisible(int iLine)
		{
			return visibleLines.BinarySearch(iLine) >= 0;
		}

		/// <summary>Ctrl+G calls this; the base shows nothing, an editor puts its own dialog here.</summary>
		public virtual void ShowGoToDialog()
		{
		}

		/// <summary>Ctrl+F calls this with null; the base shows nothing, an editor puts its own dialog here.</summary>
		public virtual void ShowFindDialog(string findText)
		{
		}

		/// <summary>The styles set on the character at place.</summary>
		public List<Style> GetStylesOfChar(Place place)
		{
			List<Style> result = new List<Style>();
			for (int k = 0; k < styles.Length; k++)
				if (styles[k] != null && (lines[place.iLine].Masks[place.iChar] & (1 << k)) != 0)
					result.Add(styles[k]);
			return result;
		}

		/// <summary>True when CommentPrefix stands on the place's line before it.</summary>
		public virtual bool IsInComment(Place place)
		{
			if (string.IsNullOrEmpty(CommentPrefix) || place.iLine < 0 || place.iLine >= lines.Count)
				return false;
			int i = GetLineText(place.iLine).IndexOf(CommentPrefix, StringComparison.Ordinal);
			return i >= 0 && i < place.iChar;
		}

		#endregion

		#region Text and styles (used by Range, Style and AutocompleteMenu)

		internal string GetLineText(int iLine)
		{
			return lines[iLine].Text.ToString();
		}

		internal int CellsOf(char c)
		{
			return c == '\t' ? TabLength : 1;
		}

		/// <summary>The screen column (in character cells) of a place; a tab takes TabLength cells.</summary>
		internal int GetCellColumn(int iLine, int iChar)
		{
			StringBuilder text = lines[iLine].Text;
			int cells = 0;
			for (int i = 0; i < iChar && i < text.Length; i++)
				cells += CellsOf(text[i]);
			return cells;
		}

		internal int GetStyleIndex(Style style)
		{
			return Array.IndexOf(styles, style);
		}

		internal int GetOrAddStyleIndex(Style style)
		{
			return AddStyle(style);
		}

		internal void SetMask(int iLine, int from, int to, int mask, bool set)
		{
			List<int> masks = lines[iLine].Masks;
			for (int i = Math.Max(0, from); i < to && i < masks.Count; i++)
				masks[i] = set ? masks[i] | mask : masks[i] & ~mask;
		}

		internal void SetFoldingMarkers(int iLine, string start, string end)
		{
			lines[iLine].FoldStart = start;
			lines[iLine].FoldEnd = end;
		}

		internal Font GetFont(FontStyle style)
		{
			Font f;
			if (!fonts.TryGetValue(style, out f))
				fonts[style] = f = new Font(Font, style);
			return f;
		}

		internal Brush ForeBrush
		{
			get { return foreBrush ?? (foreBrush = new SolidBrush(ForeColor)); }
		}

		/// <summary>The client point of a place's top left corner.</summary>
		internal Point PlaceToPoint(Place place)
		{
			return new Point(TextLeft + AutoScrollPosition.X + GetCellColumn(place.iLine, place.iChar) * CharWidth,
				AutoScrollPosition.Y + RowOf(place.iLine) * CharHeight);
		}

		/// <summary>Called when the selection's ends move: shows a caret hidden in a folded block.</summary>
		internal void OnSelectionMoved()
		{
			Place caret = selection.Start;
			if (caret.iLine >= lines.Count || caret.iChar > GetLineLength(caret.iLine) || selection.End.iLine >= lines.Count || selection.End.iChar > GetLineLength(selection.End.iLine))
			{
				selection.Set(Clamp(caret), Clamp(selection.End));
				return;
			}
			if (!IsLineVisible(caret.iLine))
			{
				for (int i = 0; i < caret.iLine; i++)
					if (lines[i].Collapsed && FindFoldEnd(i) >= caret.iLine)
						lines[i].Collapsed = false;
				UpdateLayout();
			}
			Invalidate();
		}

		#endregion

		#region Editing

		Place Clamp(Place p)
		{
			int line = Math.Max(0, Math.Min(p.iLine, lines.Count - 1));
			return new Place(Math.Max(0, Math.Min(p.iChar, GetLineLength(line))), line);
		}

		/// <summary>Inserts text at p (new characters have no style) and returns the place after it.</summary>
		Place InsertAt(Place p, string text)
		{
			string[] parts = text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
			Line line = lines[p.iLine];
			if (parts.Length == 1)
			{
				line.Insert(p.iChar, parts[0], null);
				return new Place(p.iChar + parts[0].Length, p.iLine);
			}
			int tailLength = line.Text.Length - p.iChar;
			Line last = new Line();
			last.Insert(0, line.Text.ToString(p.iChar, tailLength), line.Masks.GetRange(p.iChar, tailLength));
			last.Insert(0, parts[parts.Length - 1], null);
			line.Remove(p.iChar, tailLength);
			line.Insert(p.iChar, parts[0], null);
			List<Line> added = new List<Line>();
			for (int i = 1; i < parts.Length - 1; i++)
			{
				Line l = new Line();
				l.Insert(0, parts[i], null);
				added.Add(l);
			}
			added.Add(last);
			lines.InsertRange(p.iLine + 1, added);
			return new Place(parts[parts.Length - 1].Length, p.iLine + parts.Length - 1);
		}

		/// <summary>Deletes the text from a to b (a not after b).</summary>
		void DeleteBetween(Place a, Place b)
		{
			if (a.iLine == b.iLine)
			{
				lines[a.iLine].Remove(a.iChar, b.iChar - a.iChar);
				return;
			}
			Line first = lines[a.iLine], last = lines[b.iLine];
			first.Remove(a.iChar, first.Text.Length - a.iChar);
			first.Insert(a.iChar, last.Text.ToString(b.iChar, last.Text.Length - b.iChar), last.Masks.GetRange(b.iChar, last.Text.Length - b.iChar));
			lines.RemoveRange(a.iLine + 1, b.iLine - a.iLine);
		}

		/// <summary>Replaces the selection with text, without raising events; returns the first line changed.</summary>
		int ReplaceSelection(string text)
		{
			Range r = selection.Clone();
			r.Normalize();
			DeleteBetween(r.Start, r.End);
			Place end = InsertAt(r.Start, text);
			selection.Set(end, end);
			return r.Start.iLine;
		}

		/// <summary>Highlights the text again, lays it out and raises TextChanged; TextChangedDelayed follows.</summary>
		void OnTextChanged(Range changed)
		{
			// Highlights the whole text after every change and ignores the changed range. The
			// library by default highlights only the changed range.
			if (syntaxHighlighter != null)
			{
				if (!string.IsNullOrEmpty(descriptionFile))
					syntaxHighlighter.HighlightSyntax(descriptionFile, Range);
				else
					syntaxHighlighter.HighlightSyntax(Language, Range);
			}
			UpdateLayout();
			if (TextChanged != null)
				TextChanged(this, new TextChangedEventArgs(changed));
			delayedRange = changed;
			delayedTimer.Stop();
			delayedTimer.Start();
		}

		/// <summary>
		/// Sets the indentation of iLine: the previous non-blank line's indentation, less its own
		/// Shift, plus its ShiftNextLines, plus this line's Shift.
		/// </summary>
		void DoAutoIndent(int iLine)
		{
			if (syntaxHighlighter == null)
				return;
			int indent = 0;
			for (int i = iLine - 1; i >= 0; i--)
			{
				string text = GetLineText(i);
				if (text.Trim().Length == 0)
					continue;
				AutoIndentEventArgs prev = AskIndent(i);
				indent = IndentOf(text) - prev.Shift + prev.ShiftNextLines;
				break;
			}
			indent = Math.Max(0, indent + AskIndent(iLine).Shift);
			int current = IndentOf(GetLineText(iLine));
			if (current == indent)
				return;
			Place caret = selection.Start;
			lines[iLine].Remove(0, current);
			lines[iLine].Insert(0, new string(' ', indent), null);
			if (caret.iLine == iLine)
				caret.iChar = Math.Max(indent, caret.iChar + indent - current);
			selection.Set(caret, caret);
		}

		AutoIndentEventArgs AskIndent(int iLine)
		{
			AutoIndentEventArgs args = new AutoIndentEventArgs(iLine, GetLineText(iLine), iLine > 0 ? GetLineText(iLine - 1) : string.Empty, TabLength);
			syntaxHighlighter.AutoIndentNeeded(this, args);
			return args;
		}

		static int IndentOf(string text)
		{
			return text.Length - text.TrimStart(' ', '\t').Length;
		}

		/// <summary>Comments the selected lines at their smallest indentation, or uncomments them when all are comments.</summary>
		void CommentSelected()
		{
			if (ReadOnly || string.IsNullOrEmpty(CommentPrefix))
				return;
			Range r = selection.Clone();
			r.Normalize();
			bool allCommented = true;
			int minIndent = int.MaxValue;
			for (int i = r.Start.iLine; i <= r.End.iLine; i++)
			{
				string text = GetLineText(i);
				if (text.Trim().Length == 0)
					continue;
				allCommented &= text.TrimStart().StartsWith(CommentPrefix, StringComparison.Ordinal);
				minIndent = Math.Min(minIndent, IndentOf(text));
			}
			if (minIndent == int.MaxValue)
				return;
			for (int i = r.Start.iLine; i <= r.End.iLine; i++)
			{
				string text = GetLineText(i);
				if (text.Trim().Length == 0)
					continue;
				if (allCommented)
					lines[i].Remove(IndentOf(text), CommentPrefix.Length);
				else
					lines[i].Insert(minIndent, CommentPrefix, null);
			}
			selection.Set(new Place(GetLineLength(r.End.iLine), r.End.iLine), new Place(0, r.Start.iLine));
			OnTextChanged(new Range(this, 0, r.Start.iLine, GetLineLength(r.End.iLine), r.End.iLine));
		}

		#endregion

		#region Folding and layout

		/// <summary>The line of the end marker matching the start marker on iLine, or -1.</summary>
		int FindFoldEnd(int iLine)
		{
			string key = lines[iLine].FoldStart;
			if (key == null || lines[iLine].FoldEnd == key)
				return -1;
			int depth = 0;
			for (int j = iLine + 1; j < lines.Count; j++)
			{
				bool s = lines[j].FoldStart == key, e = lines[j].FoldEnd == key;
				if (s && e)
					continue;
				if (e && depth-- == 0)
					return j;
				if (s)
					depth++;
			}
			return -1;
		}

		int TextLeft
		{
			get { return GutterWidth + 4; }
		}

		int GutterWidth
		{
			get { return (showLineNumbers ? (lines.Count.ToString().Length + 1) * CharWidth : 0) + 14; }
		}

		/// <summary>The screen row of a line (the row of the folded block holding it when hidden).</summary>
		int RowOf(int iLine)
		{
			int row = visibleLines.BinarySearch(iLine);
			return row >= 0 ? row : Math.Max(0, ~row - 1);
		}

		void UpdateLayout()
		{
			visibleLines.Clear();
			int maxCells = 0;
			for (int i = 0; i < lines.Count; i++)
			{
				visibleLines.Add(i);
				maxCells = Math.Max(maxCells, GetCellColumn(i, lines[i].Text.Length));
				int end = lines[i].Collapsed ? FindFoldEnd(i) : -1;
				if (end > i)
					i = end;
				else
					lines[i].Collapsed = false;
			}
			AutoScrollMinSize = new Size(TextLeft + (maxCells + 2) * CharWidth, (visibleLines.Count + 1) * CharHeight);
			Invalidate();
		}

		Place PointToPlace(Point pt)
		{
			int row = Math.Max(0, Math.Min(visibleLines.Count - 1, (pt.Y - AutoScrollPosition.Y) / CharHeight));
			int iLine = visibleLines[row];
			string text = GetLineText(iLine);
			int x = pt.X - AutoScrollPosition.X - TextLeft, left = 0;
			for (int i = 0; i < text.Length; i++)
			{
				int w = CellsOf(text[i]) * CharWidth;
				if (x < left + w / 2)
					return new Place(i, iLine);
				left += w;
			}
			return new Place(text.Length, iLine);
		}

		#endregion

		#region Painting

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			fonts.Clear();
			using (Bitmap bmp = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(bmp))
				CharWidth = Math.Max(1, (int)Math.Round(g.MeasureString(new string('M', 10), Font, PointF.Empty, StringFormat.GenericTypographic).Width / 10));
			CharHeight = Font.Height + 2;
			UpdateLayout();
		}

		protected override void OnForeColorChanged(EventArgs e)
		{
			base.OnForeColorChanged(e);
			foreBrush = null;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			int sx = -AutoScrollPosition.X, sy = -AutoScrollPosition.Y;
			int firstRow = sy / CharHeight, lastRow = Math.Min(visibleLines.Count - 1, (sy + ClientSize.Height) / CharHeight);
			int left = TextLeft - sx, gutter = GutterWidth;
			Range sel = selection.Clone();
			sel.Normalize();
			int textStyle = -1;
			List<Place> brackets = GetBracketPair();
			g.SetClip(new Rectangle(TextLeft, 0, ClientSize.Width, ClientSize.Height));
			for (int row = firstRow; row <= lastRow; row++)
			{
				int iLine = visibleLines[row], y = row * CharHeight - sy;
				Line line = lines[iLine];
				if (!sel.IsEmpty && iLine >= sel.Start.iLine && iLine <= sel.End.iLine)
				{
					int from = iLine == sel.Start.iLine ? GetCellColumn(iLine, sel.Start.iChar) : 0;
					int to = iLine == sel.End.iLine ? GetCellColumn(iLine, sel.End.iChar) : GetCellColumn(iLine, line.Text.Length) + 1;
					g.FillRectangle(selectionBrush, left + from * CharWidth, y, (to - from) * CharWidth, CharHeight);
				}
				foreach (Place b in brackets)
					if (b.iLine == iLine)
						g.FillRectangle(Brushes.Gainsboro, left + GetCellColumn(iLine, b.iChar) * CharWidth, y, CharWidth, CharHeight);
				for (int i = 0, j; i < line.Text.Length; i = j)
				{
					int mask = line.Masks[i];
					for (j = i + 1; j < line.Text.Length && line.Masks[j] == mask; j++) ;
					Range run = new Range(this, i, iLine, j, iLine);
					Point pos = new Point(left + GetCellColumn(iLine, i) * CharWidth, y);
					textStyle = -1;
					for (int k = 0; k < styles.Length && textStyle < 0; k++)
						if ((mask & (1 << k)) != 0 && styles[k] is TextStyle)
							textStyle = k;
					(textStyle >= 0 ? styles[textStyle] : defaultStyle).Draw(g, pos, run);
					for (int k = 0; k < styles.Length; k++)
						if ((mask & (1 << k)) != 0 && styles[k] != null && !(styles[k] is TextStyle))
							styles[k].Draw(g, pos, run);
				}
				if (line.Collapsed)
					g.DrawRectangle(Pens.Gray, left + (GetCellColumn(iLine, line.Text.Length) + 1) * CharWidth, y, 3 * CharWidth, CharHeight - 2);
				if (line.Collapsed)
					g.DrawString("...", Font, Brushes.Gray, left + (GetCellColumn(iLine, line.Text.Length) + 1) * CharWidth, y, StringFormat.GenericTypographic);
				if (iLine == selection.Start.iLine && Focused)
				{
					int x = left + GetCellColumn(iLine, selection.Start.iChar) * CharWidth;
					g.DrawLine(Pens.Black, x, y, x, y + CharHeight - 1);
				}
			}
			g.ResetClip();
			g.FillRectangle(Brushes.WhiteSmoke, 0, 0, gutter, ClientSize.Height);
			g.DrawLine(Pens.Silver, gutter, 0, gutter, ClientSize.Height);
			for (int row = firstRow; row <= lastRow; row++)
			{
				int iLine = visibleLines[row], y = row * CharHeight - sy;
				if (showLineNumbers)
				{
					string number = (iLine + 1).ToString();
					g.DrawString(number, Font, Brushes.Teal, gutter - 14 - number.Length * CharWidth, y, StringFormat.GenericTypographic);
				}
				if (FindFoldEnd(iLine) > iLine)
				{
					Rectangle box = new Rectangle(gutter - 11, y + CharHeight / 2 - 4, 8, 8);
					g.FillRectangle(Brushes.White, box);
					g.DrawRectangle(Pens.Gray, box);
					g.DrawLine(Pens.Black, box.Left + 2, box.Top + 4, box.Right - 2, box.Top + 4);
					if (lines[iLine].Collapsed)
						g.DrawLine(Pens.Black, box.Left + 4, box.Top + 2, box.Left + 4, box.Bottom - 2);
				}
			}
		}

		/// <summary>The bracket beside the caret and its partner (of LeftBracket/RightBracket or the second pair), or none.</summary>
		List<Place> GetBracketPair()
		{
			Place c = selection.Start;
			string t = GetLineText(c.iLine);
			foreach (char[] pair in new[] { new[] { LeftBracket, RightBracket }, new[] { LeftBracket2, RightBracket2 } })
			{
				if (pair[0] == '\0')
					continue;
				bool opens = c.iChar < t.Length && t[c.iChar] == pair[0];
				Place at = opens ? c : new Place(c.iChar - 1, c.iLine);
				Place? other = opens ? FindBracket(at, pair[0], pair[1], 1) : c.iChar > 0 && t[c.iChar - 1] == pair[1] ? FindBracket(at, pair[0], pair[1], -1) : null;
				if (other != null)
					return new List<Place> { at, other.Value };
			}
			return new List<Place>();
		}

		/// <summary>The partner of the bracket at from, searching forward (dir 1) or backward (dir -1).</summary>
		Place? FindBracket(Place from, char open, char close, int dir)
		{
			int depth = 0;
			for (int l = from.iLine; l >= 0 && l < lines.Count; l += dir)
			{
				string t = GetLineText(l);
				for (int i = l == from.iLine ? from.iChar : dir > 0 ? 0 : t.Length - 1; i >= 0 && i < t.Length; i += dir)
				{
					if (t[i] == open)
						depth += dir;
					else if (t[i] == close)
						depth -= dir;
					if (depth == 0)
						return new Place(i, l);
				}
			}
			return null;
		}

		protected override void OnScroll(ScrollEventArgs se)
		{
			base.OnScroll(se);
			if (autocompleteMenu != null)
				autocompleteMenu.Close();
			Invalidate();
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			AutoScrollPosition = new Point(-AutoScrollPosition.X, Math.Max(0, -AutoScrollPosition.Y - Math.Sign(e.Delta) * 3 * CharHeight));
			if (autocompleteMenu != null)
				autocompleteMenu.Close();
			Invalidate();
		}

		#endregion

		#region Mouse and keyboard

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			if (autocompleteMenu != null)
				autocompleteMenu.Close();
			if (e.Button != MouseButtons.Left)
				return;
			if (e.X < GutterWidth)
			{
				int row = (e.Y - AutoScrollPosition.Y) / CharHeight;
				if (row < visibleLines.Count && FindFoldEnd(visibleLines[row]) > 0)
				{
					if (lines[visibleLines[row]].Collapsed)
						ExpandFoldedBlock(visibleLines[row]);
					else
						CollapseFoldingBlock(visibleLines[row]);
				}
				return;
			}
			Place p = PointToPlace(e.Location);
			selection.Set(p, (ModifierKeys & Keys.Shift) != 0 ? selection.End : p);
			dragging = true;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (dragging && e.Button == MouseButtons.Left)
				selection.Set(PointToPlace(e.Location), selection.End);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			dragging = false;
		}

		/// <summary>Selects the word under the mouse.</summary>
		protected override void OnMouseDoubleClick(MouseEventArgs e)
		{
			base.OnMouseDoubleClick(e);
			Place p = PointToPlace(e.Location);
			string text = GetLineText(p.iLine);
			int a = p.iChar, b = p.iChar;
			while (a > 0 && (char.IsLetterOrDigit(text[a - 1]) || text[a - 1] == '_'))
				a--;
			while (b < text.Length && (char.IsLetterOrDigit(text[b]) || text[b] == '_'))
				b++;
			selection.Set(new Place(b, p.iLine), new Place(a, p.iLine));
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			Invalidate();
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			Invalidate();
		}

		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Up:
				case Keys.Down:
				case Keys.Left:
				case Keys.Right:
				case Keys.Home:
				case Keys.End:
				case Keys.PageUp:
				case Keys.PageDown:
				case Keys.Tab:
				case Keys.Enter:
				case Keys.Escape:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Handled || (autocompleteMenu != null && autocompleteMenu.ProcessKey(e.KeyData)))
				return;
			Place caret = selection.Start;
			int pageRows = Math.Max(1, ClientSize.Height / CharHeight - 1);
			string text = GetLineText(caret.iLine);
			// No undo or redo is recorded and Ctrl+Z or Ctrl+Y do nothing here, unlike the
			// library, which keeps an undo history for these keys.
			switch (e.KeyCode)
			{
				case Keys.Left:
					MoveCaret(caret.iChar > 0 ? new Place(caret.iChar - 1, caret.iLine) : RowEnd(RowOf(caret.iLine) - 1, caret), e.Shift);
					break;
				case Keys.Right:
					MoveCaret(caret.iChar < text.Length ? new Place(caret.iChar + 1, caret.iLine) : RowStart(RowOf(caret.iLine) + 1, caret), e.Shift);
					break;
				case Keys.Up:
					MoveCaret(RowColumn(RowOf(caret.iLine) - 1, caret), e.Shift);
					break;
				case Keys.Down:
					MoveCaret(RowColumn(RowOf(caret.iLine) + 1, caret), e.Shift);
					break;
				case Keys.PageUp:
					MoveCaret(RowColumn(Math.Max(0, RowOf(caret.iLine) - pageRows), caret), e.Shift);
					break;
				case Keys.PageDown:
					MoveCaret(RowColumn(Math.Min(visibleLines.Count - 1, RowOf(caret.iLine) + pageRows), caret), e.Shift);
					break;
				case Keys.Home:
					MoveCaret(e.Control ? Place.Empty : new Place(caret.iChar == IndentOf(text) ? 0 : IndentOf(text), caret.iLine), e.Shift);
					break;
				case Keys.End:
					MoveCaret(e.Control ? Range.End : new Place(text.Length, caret.iLine), e.Shift);
					break;
				case Keys.Back:
				case Keys.Delete:
					if (ReadOnly)
						break;
					if (selection.IsEmpty)
						selection.Set(caret, e.KeyCode == Keys.Back
							? (caret.iChar > 0 ? new Place(caret.iChar - 1, caret.iLine) : caret.iLine > 0 ? new Place(GetLineLength(caret.iLine - 1), caret.iLine - 1) : caret)
							: (caret.iChar < text.Length ? new Place(caret.iChar + 1, caret.iLine) : caret.iLine < lines.Count - 1 ? new Place(0, caret.iLine + 1) : caret));
					InsertText(string.Empty);
					DoSelectionVisible();
					if (autocompleteMenu != null)
						autocompleteMenu.OnTextTyped();
					break;
				case Keys.Enter:
					if (ReadOnly || e.Control || e.Alt)
						break;
					int first = ReplaceSelection("\r\n");
					if (AutoIndent)
					{
						if (GetLineText(selection.Start.iLine - 1).Trim().Length > 0)
							DoAutoIndent(selection.Start.iLine - 1);
						DoAutoIndent(selection.Start.iLine);
					}
					OnTextChanged(new Range(this, 0, first, GetLineLength(selection.Start.iLine), selection.Start.iLine));
					DoSelectionVisible();
					break;
				case Keys.Tab:
					// Shift is not checked, so Shift+Tab also inserts spaces up to the next tab
					// stop. In the library, Shift+Tab decreases the indentation.
					if (!e.Control && !e.Alt)
						InsertText(new string(' ', TabLength - GetCellColumn(caret.iLine, caret.iChar) % TabLength));
					DoSelectionVisible();
					break;
				case Keys.A:
					if (e.Control)
						selection.Set(Range.End, Place.Empty);
					break;
				case Keys.C:
				case Keys.X:
					if (e.Control && !selection.IsEmpty)
					{
						Clipboard.SetText(selection.Text);
						if (e.KeyCode == Keys.X)
							InsertText(string.Empty);
					}
					break;
				case Keys.V:
					if (e.Control && Clipboard.ContainsText())
						InsertText(Clipboard.GetText());
					break;
				// Ctrl+F and Ctrl+G reach virtual methods that are empty here. The library's
				// versions open its own find and go-to forms.
				case Keys.F:
					if (e.Control)
						ShowFindDialog(null);
					break;
				case Keys.G:
					if (e.Control)
						ShowGoToDialog();
					break;
			}
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			if (e.Handled || e.KeyChar < ' ' || e.KeyChar == '\x7f' || (ModifierKeys & (Keys.Control | Keys.Alt)) == Keys.Control)
				return;
			InsertText(e.KeyChar.ToString());
			DoSelectionVisible();
			if (autocompleteMenu != null)
				autocompleteMenu.OnTextTyped();
		}

		void MoveCaret(Place p, bool shift)
		{
			if (autocompleteMenu != null)
				autocompleteMenu.Close();
			selection.Set(p, shift ? selection.End : p);
			DoSelectionVisible();
		}

		/// <summary>The place on a screen row at the caret's column; beyond the rows the caret stays.</summary>
		Place RowColumn(int row, Place caret)
		{
			if (row < 0 || row >= visibleLines.Count)
				return caret;
			int iLine = visibleLines[row];
			return new Place(Math.Min(caret.iChar, GetLineLength(iLine)), iLine);
		}

		Place RowEnd(int row, Place caret)
		{
			return row < 0 ? caret : new Place(GetLineLength(visibleLines[row]), visibleLines[row]);
		}

		Place RowStart(int row, Place caret)
		{
			return row >= visibleLines.Count ? caret : new Place(0, visibleLines[row]);
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				delayedTimer.Dispose();
			base.Dispose(disposing);
		}
	}
}
