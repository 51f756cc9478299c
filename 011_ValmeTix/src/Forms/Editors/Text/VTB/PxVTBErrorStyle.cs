/*
 * Draws a zigzag underline along the bottom of a text range, using a private clone of the pen it
 * is given.
 */
using System;
using FastColoredTextBoxNS;
using System.Drawing;

namespace ValmeTix.Forms.Editors.Text.VTB
{
	public class PxVTBErrorStyle : Style
	{
		private Pen _pen;

		public PxVTBErrorStyle(Pen pen)
		{
			_pen = (Pen)pen.Clone();
		}

		public override void Draw(Graphics gr, Point position, Range range)
		{
			// get size of the symbol's rectangle
			Size rectSize = GetSizeOfRange(range);

			// create symbol rectangle
			Rectangle rect = new Rectangle(position, rectSize);

			// Each pass draws one peak 6 px wide and 3 px tall, so a 10 px range gets strokes from
			// 0 to 12.
			for (int x = position.X; x < position.X + rectSize.Width; x += 3)
			{
				gr.DrawLine(_pen, new Point(x, rect.Bottom), new Point(x + 3, rect.Bottom - 3));
				x += 3;
				gr.DrawLine(_pen, new Point(x, rect.Bottom - 3), new Point(x + 3, rect.Bottom));
			}
		}
	}
}
