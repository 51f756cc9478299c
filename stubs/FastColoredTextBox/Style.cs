// Stand-in for FastColoredTextBox (stubs/FastColoredTextBox): the styles the text box draws
// ranges with, written from the calls of 011's text editors.
using System;
using System.Drawing;

namespace FastColoredTextBoxNS
{
	/// <summary>
	/// Draws a stretch of one line. The text box draws each character with the first registered
	/// TextStyle set on it (or its DefaultStyle), then every other style set on it over that.
	/// </summary>
	public abstract class Style : IDisposable
	{
		/// <summary>Draws range (on one line) with its top left corner at position.</summary>
		public abstract void Draw(Graphics gr, Point position, Range range);

		/// <summary>The size on screen of a range on one line.</summary>
		public static Size GetSizeOfRange(Range range)
		{
			Place a = range.Start < range.End ? range.Start : range.End;
			Place b = range.Start < range.End ? range.End : range.Start;
			FastColoredTextBox tb = range.tb;
			return new Size((tb.GetCellColumn(a.iLine, b.iChar) - tb.GetCellColumn(a.iLine, a.iChar)) * tb.CharWidth, tb.CharHeight);
		}

		public virtual void Dispose()
		{
		}
	}

	/// <summary>Text in a colour (ForeBrush, or the text box's ForeColor when null), font style and background.</summary>
	public class TextStyle : Style
	{
		public Brush ForeBrush;
		public Brush BackgroundBrush;
		public FontStyle FontStyle;

		public TextStyle(Brush foreBrush, Brush backgroundBrush, FontStyle fontStyle)
		{
			ForeBrush = foreBrush;
			BackgroundBrush = backgroundBrush;
			FontStyle = fontStyle;
		}

		public override void Draw(Graphics gr, Point position, Range range)
		{
			FastColoredTextBox tb = range.tb;
			if (BackgroundBrush != null)
				gr.FillRectangle(BackgroundBrush, new Rectangle(position, GetSizeOfRange(range)));
			Font font = tb.GetFont(FontStyle);
			Brush brush = ForeBrush ?? tb.ForeBrush;
			string line = tb.GetLineText(range.Start.iLine);
			int x = position.X;
			for (int i = Math.Min(range.Start.iChar, range.End.iChar); i < Math.Max(range.Start.iChar, range.End.iChar); i++)
			{
				if (!char.IsWhiteSpace(line[i]))
					gr.DrawString(line[i].ToString(), font, brush, x, position.Y, StringFormat.GenericTypographic);
				x += tb.CellsOf(line[i]) * tb.CharWidth;
			}
		}
	}
}
