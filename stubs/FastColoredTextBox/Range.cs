// Stand-in for FastColoredTextBox (stubs/FastColoredTextBox): a stretch of text in the text box,
// with the style, folding and search operations 011's text editors call on it.
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace FastColoredTextBoxNS
{
	/// <summary>
	/// The text between Start and End of a text box. Start may lie after End (Normalize orders
	/// them). For the text box's Selection, Start is the caret and End the anchor.
	/// </summary>
	public class Range
	{
		/// <summary>The text box the range lies in.</summary>
		public readonly FastColoredTextBox tb;
		Place start;
		Place end;

		#region Constructors

		public Range(FastColoredTextBox tb)
		{
			this.tb = tb;
		}

		public Range(FastColoredTextBox tb, int iStartChar, int iStartLine, int iEndChar, int iEndLine)
			: this(tb, new Place(iStartChar, iStartLine), new Place(iEndChar, iEndLine))
		{
		}

		public Range(FastColoredTextBox tb, Place start, Place end)
		{
			this.tb = tb;
			this.start = start;
			this.end = end;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Setting Start moves both ends there, leaving an empty range (a caret without selection).
		/// </summary>
		public Place Start
		{
			get { return start; }
			set
			{
				start = end = value;
				Changed();
			}
		}

		public Place End
		{
			get { return end; }
			set
			{
				end = value;
				Changed();
			}
		}

		public bool IsEmpty
		{
			get { return start == end; }
		}

		/// <summary>The text between the two ends, lines separated by "\r\n".</summary>
		public string Text
		{
			get
			{
				Place a = start < end ? start : end, b = start < end ? end : start;
				StringBuilder sb = new StringBuilder();
				for (int i = a.iLine; i <= b.iLine; i++)
				{
					string line = tb.GetLineText(i);
					int from = i == a.iLine ? a.iChar : 0;
					int to = i == b.iLine ? b.iChar : line.Length;
					if (i > a.iLine)
						sb.Append("\r\n");
					sb.Append(line, from, to - from);
				}
				return sb.ToString();
			}
		}

		#endregion

		#region Public Methods

		public Range Clone()
		{
			return new Range(tb, start, end);
		}

		/// <summary>Orders the ends so that Start is not after End.</summary>
		public void Normalize()
		{
			if (start > end)
				Set(end, start);
		}

		/// <summary>Sets the style on every character of the range (registering it first).</summary>
		public void SetStyle(Style style)
		{
			int bit = 1 << tb.GetOrAddStyleIndex(style);
			ForEachLinePart((line, from, to) => tb.SetMask(line, from, to, bit, true));
			tb.Invalidate();
		}

		/// <summary>
		/// Sets the style on each match of regex in the range's text; where the regex has a group
		/// named "range", only that group gets the style.
		/// </summary>
		public void SetStyle(Style style, Regex regex)
		{
			foreach (Range r in GetRanges(regex))
				r.SetStyle(style);
		}

		/// <summary>Removes the given styles from the range. Styles never set are skipped.</summary>
		public void ClearStyle(params Style[] styles)
		{
			int mask = 0;
			foreach (Style s in styles)
			{
				int i = tb.GetStyleIndex(s);
				if (i >= 0)
					mask |= 1 << i;
			}
			if (mask != 0)
				ForEachLinePart((line, from, to) => tb.SetMask(line, from, to, mask, false));
			tb.Invalidate();
		}

		/// <summary>Removes the folding markers of the range's lines.</summary>
		public void ClearFoldingMarkers()
		{
			ForEachLinePart((line, from, to) => tb.SetFoldingMarkers(line, null, null));
		}

		/// <summary>
		/// Marks the lines matching startFoldingPattern as block starts and those matching
		/// finishFoldingPattern as block ends; a start folds down to its matching end.
		/// </summary>
		public void SetFoldingMarkers(string startFoldingPattern, string finishFoldingPattern, RegexOptions options)
		{
			Regex reStart = new Regex(startFoldingPattern, options), reEnd = new Regex(finishFoldingPattern, options);
			ForEachLinePart((line, from, to) =>
			{
				string text = tb.GetLineText(line);
				bool s = reStart.IsMatch(text), e = reEnd.IsMatch(text);
				if (s || e)
					tb.SetFoldingMarkers(line, s ? startFoldingPattern : null, e ? startFoldingPattern : null);
			});
		}

		/// <summary>The matches of pattern inside the range, searched line by line.</summary>
		public IEnumerable<Range> GetRangesByLines(string pattern, RegexOptions options)
		{
			Regex regex = new Regex(pattern, options);
			Range r = Clone();
			r.Normalize();
			for (int i = r.start.iLine; i <= r.end.iLine; i++)
			{
				string line = tb.GetLineText(i);
				int from = i == r.start.iLine ? r.start.iChar : 0;
				int to = i == r.end.iLine ? r.end.iChar : line.Length;
				for (Match m = regex.Match(line.Substring(0, to), from); m.Success; m = m.NextMatch())
				{
					yield return new Range(tb, m.Index, i, m.Index + m.Length, i);
					if (m.Length == 0)
						break;
				}
			}
		}

		#endregion

		#region Internal

		internal void Set(Place start, Place end)
		{
			this.start = start;
			this.end = end;
			Changed();
		}

		void Changed()
		{
			if (tb != null && ReferenceEquals(tb.Selection, this))
				tb.OnSelectionMoved();
		}

		/// <summary>Calls action(line, fromChar, toChar) for the part of each line the range covers.</summary>
		void ForEachLinePart(System.Action<int, int, int> action)
		{
			Place a = start < end ? start : end, b = start < end ? end : start;
			for (int i = a.iLine; i <= b.iLine && i < tb.LinesCount; i++)
				action(i, i == a.iLine ? a.iChar : 0, i == b.iLine ? b.iChar : tb.GetLineLength(i));
		}

		/// <summary>The matches of regex in the range's text (lines joined by "\n").</summary>
		List<Range> GetRanges(Regex regex)
		{
			Range r = Clone();
			r.Normalize();
			StringBuilder sb = new StringBuilder();
			List<int> lineStarts = new List<int>();
			for (int i = r.start.iLine; i <= r.end.iLine; i++)
			{
				string line = tb.GetLineText(i);
				int from = i == r.start.iLine ? r.start.iChar : 0;
				int to = i == r.end.iLine ? r.end.iChar : line.Length;
				if (i > r.start.iLine)
					sb.Append('\n');
				lineStarts.Add(sb.Length - from);
				sb.Append(line, from, to - from);
			}
			List<Range> result = new List<Range>();
			foreach (Match m in regex.Matches(sb.ToString()))
			{
				Group g = m.Groups["range"];
				Capture c = g.Success ? (Capture)g : m;
				if (c.Length > 0)
					result.Add(new Range(tb, ToPlace(lineStarts, r.start.iLine, c.Index), ToPlace(lineStarts, r.start.iLine, c.Index + c.Length)));
			}
			return result;
		}

		static Place ToPlace(List<int> lineStarts, int firstLine, int index)
		{
			int i = lineStarts.Count - 1;
			// A line's start offset is less its first column, so the first line is found by
			// checking the following lines' starts (which begin after a '\n').
			while (i > 0 && lineStarts[i] > index)
				i--;
			return new Place(index - lineStarts[i], firstLine + i);
		}

		#endregion
	}
}
