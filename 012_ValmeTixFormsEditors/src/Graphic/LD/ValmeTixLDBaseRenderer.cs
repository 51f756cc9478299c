/*
 * Draws ladder-diagram elements (comments, connecting wires, contacts, coils and labels) onto a
 * GDI+ surface, each inside a cell rectangle supplied by the caller. The font, colour, pen and
 * brushes come from the shared editor settings, captured when the renderer is built. DrawObject
 * picks a protected virtual method from the object's runtime type, so a subclass can replace any
 * single shape. Every shape uses the same cell geometry: the wire runs a quarter of the cell
 * height above its bottom, and the symbol fills the middle fifth of the width. NetworkItem wraps a
 * network to give it a display string.
 */
#region Using Directives

using System.Drawing;

using Velrazo.Framework.Forms;
using Velrazo.Framework.Forms.SimpleGraphics;
using Velrazo.Framework.Forms.ExtendedGraphics;
using Velrazo.Framework.Forms.GridFramework;

using ValmeTix.Data;
using ValmeTix.Data.Graphic;
using ValmeTix.Data.Graphic.LD;
using ValmeTix.Compilers;

#endregion // Using Directives

namespace ValmeTix.Forms.Editors.Graphic.LD
{
	#region ValmeTixLDBaseRenderer class

	public class ValmeTixLDBaseRenderer
	{
		#region Class Data Members

		/// <summary>
		/// Fetched once in the constructor, so if the singleton later swaps in a different Ladder
		/// settings object, this renderer keeps using the old one.
		/// </summary>
		private ValmeTixLDSettings _ldSettings;

		#endregion // Class Data Members

		#region Constructors

		public ValmeTixLDBaseRenderer()
		{
			this._ldSettings = ValmeTixEditorSettings.Instance.IECSettings.Ladder;
		}

		#endregion // Constructors

		#region Drawing Methods

		/// <summary>
		/// Text is drawn from the top-left corner of rc with no clipping or wrapping, and null or
		/// empty text draws nothing.
		/// </summary>
		public virtual void DrawComment(Graphics gr, string str, Rectangle rc)
		{
			if (string.IsNullOrEmpty(str)) return;

			// Created for this call and disposed after drawing, while the shared settings pens and
			// brushes are used as they are.
			SolidBrush brush = new SolidBrush(this._ldSettings.CommentColor);

			gr.DrawString(str, this._ldSettings.Font, brush, rc.Location);

			brush.Dispose();
		}

		/// <summary>
		/// Horizontal joins run from start's right edge to end's left edge at start's wire height.
		/// Vertical joins link the left edges of both cells at each cell's wire height, using the
		/// offset taken from start's height.
		/// </summary>
		public virtual void DrawLogicalConnection(Graphics gr, Rectangle start, Rectangle end, bool isVert)
		{
			// horizontal connection
			if (!isVert)
			{
				int offset = start.Height / 4;
				int pos = start.Bottom - offset;
				gr.DrawLine(this._ldSettings.ObjectPen, start.Right, pos, end.Left, pos);
			}
			// vertical connection
			else
			{
				int offset = start.Height / 4;
				int startPos = start.Bottom - offset;
				int endPos = end.Bottom - offset;
				gr.DrawLine(this._ldSettings.ObjectPen, start.Left, startPos, end.Left, endPos);
			}
		}

		/// <summary>
		/// A null object, or a type not tested below, draws nothing.
		/// </summary>
		public virtual void DrawObject(Graphics gr, ValmeTixLDObject obj, Rectangle rc, bool first)
		{
			if (obj == null) return;

			if (obj is ValmeTixLDContact)
			{
				this.DrawContact(gr, obj as ValmeTixLDContact, rc, first);
			}
			else if (obj is ValmeTixLDCoil)
			{
				this.DrawCoil(gr, obj as ValmeTixLDCoil, rc, first);
			}
			else if (obj is ValmeTixLDLabel)
			{
				this.DrawLabel(gr, obj as ValmeTixLDLabel, rc, first);
			}
			else if (obj is ValmeTixLDFbBlock)
			{
				this.DrawFunctionBlock(gr, obj as ValmeTixLDFbBlock, rc, first);
			}
		}

		/// <summary>
		/// Worked example for a 100x40 cell: offset 10, so the wire is at Bottom-10, and hOffset is
		/// 20. The box then spans x = Left+40..Left+60 and y = vPos-10 with height 21, and wire
		/// segments connect it to both cell edges.
		/// </summary>
		protected virtual void DrawContact(Graphics gr, ValmeTixLDContact obj, Rectangle rc, bool first)
		{
			int offset = rc.Height / 4;
			int vPos = rc.Bottom - offset;

			int hOffset = rc.Width / 5;

			ValmeTixLDNetwork network = obj.GetParentNetwork() as ValmeTixLDNetwork;

			Rectangle ePoint = new Rectangle(rc.Left + hOffset * 2, vPos - (hOffset / 2), hOffset, hOffset + 1);

			// The highlight fill appears only when the contact and its parent network are both
			// selected.
			if (obj.Selected && network != null && network.Selected)
			{
				gr.FillRectangle(this._ldSettings.ObjectSelectedBrush, ePoint);
			}

			gr.DrawLine(this._ldSettings.ObjectPen, rc.Left, vPos, ePoint.Left, vPos);
			// Bottom is exclusive (Top+Height), so ending at Bottom-1 keeps each bar inside the
			// box.
			gr.DrawLine(this._ldSettings.ObjectPen, ePoint.Left, ePoint.Top, ePoint.Left, ePoint.Bottom - 1);
			gr.DrawLine(this._ldSettings.ObjectPen, ePoint.Right, ePoint.Top, ePoint.Right, ePoint.Bottom - 1);
			gr.DrawLine(this._ldSettings.ObjectPen, ePoint.Right, vPos, rc.Right, vPos);

			if (!string.IsNullOrEmpty(obj.Name))
			{
				SizeF strSize = gr.MeasureString(obj.Name, this._ldSettings.Font);

				// The name is centred horizontally in the cell and placed 3 pixels above the
				// symbol.
				PointF strPos = new PointF((float)(rc.Left + ((double)rc.Width / 2) - ((double)strSize.Width / 2)), (float)(ePoint.Top - (double)strSize.Height - 3));

				gr.DrawString(obj.Name, this._ldSettings.Font, this._ldSettings.ObjectBrush, strPos);
			}

			// NOT draws a slash inset 3 pixels inside the box. P and N draw a centred letter, and
			// any other type leaves flagText empty, so no letter appears.
			if (obj.ContactType == ContactType.NOT)
			{
				ePoint.Inflate(-3, -3);
				gr.DrawLine(this._ldSettings.ObjectPen, ePoint.Left, ePoint.Bottom, ePoint.Right, ePoint.Top);
			}
			else
			{
				string flagText = string.Empty;

				switch (obj.ContactType)
				{
					case ContactType.P: { flagText = "P"; break; }
					case ContactType.N: { flagText = "N"; break; }
				}

				if (!string.IsNullOrEmpty(flagText))
				{
					SizeF strSize = gr.MeasureString(flagText, this._ldSettings.Font);

					float tx = ePoint.Left + (ePoint.Width / 2f) - (strSize.Width / 2f);
					float ty = ePoint.Top + (ePoint.Height / 2f) - (strSize.Height / 2f);

					gr.DrawString(flagText, this._ldSettings.Font, this._ldSettings.ObjectBrush, tx, ty);
				}
			}
		}

		protected virtual void DrawCoil(Graphics gr, ValmeTixLDCoil obj, Rectangle rc, bool first)
		{
			int offset = rc.Height / 4;
			int vPos = rc.Bottom - offset;

			int hOffset = rc.Width / 5;

			ValmeTixLDNetwork network = obj.GetParentNetwork() as ValmeTixLDNetwork;

			// This box is one pixel wider than the contact's, so the ellipse comes out as a circle
			// of side hOffset+1.
			Rectangle ePoint = new Rectangle(rc.Left + hOffset * 2, vPos - (hOffset / 2), hOffset + 1, hOffset + 1);

			// When not first, a vertical stroke rises one full cell height from the wire to join
			// the row above. When first, the wire instead extends one cell width left into the
			// preceding cell.
			if (!first)
			{
				gr.DrawLine(this._ldSettings.ObjectPen, rc.Left, vPos, rc.Left, vPos - rc.Height);
			}
			else
			{
				gr.DrawLine(this._ldSettings.ObjectPen, rc.Left, vPos, rc.Left - rc.Width, vPos);
			}

			gr.DrawLine(this._ldSettings.ObjectPen, rc.Left, vPos, ePoint.Left, vPos);
			gr.DrawLine(this._ldSettings.ObjectPen, rc.Right, vPos, ePoint.Right, vPos);

			if (obj.Selected && network != null && network.Selected)
			{
				gr.FillEllipse(this._ldSettings.ObjectSelectedBrush, ePoint);
			}

			gr.DrawEllipse(this._ldSettings.ObjectPen, ePoint);
			// This vertical stroke covers the lower half of the right edge; for a 40-high cell it
			// runs from Bottom-20 to Bottom.
			gr.DrawLine(this._ldSettings.ObjectPen, rc.Right, rc.Bottom - offset * 2, rc.Right, rc.Bottom);

			if (!string.IsNullOrEmpty(obj.Name))
			{
				SizeF strSize = gr.MeasureString(obj.Name, this._ldSettings.Font);

				PointF strPos = new PointF((float)(rc.Left + ((double)rc.Width / 2) - ((double)strSize.Width / 2)), (float)(ePoint.Top - (double)strSize.Height - 3));

				gr.DrawString(obj.Name, this._ldSettings.Font, this._ldSettings.ObjectBrush, strPos);
			}

			// Same marking scheme as contacts, with S and R added to the letters.
			if (obj.CoilType == CoilType.NOT)
			{
				ePoint.Inflate(-3, -3);
				gr.DrawLine(this._ldSettings.ObjectPen, ePoint.Left, ePoint.Bottom, ePoint.Right, ePoint.Top);
			}
			else
			{
				string flagText = string.Empty;

				switch (obj.CoilType)
				{
					case CoilType.P: { flagText = "P"; break; }
					case CoilType.N: { flagText = "N"; break; }
					case CoilType.S: { flagText = "S"; break; }
					case CoilType.R: { flagText = "R"; break; }
				}

				if (!string.IsNullOrEmpty(flagText))
				{
					SizeF strSize = gr.MeasureString(flagText, this._ldSettings.Font);

					float tx = ePoint.Left + (ePoint.Width / 2f) - (strSize.Width / 2f);
					float ty = ePoint.Top + (ePoint.Height / 2f) - (strSize.Height / 2f);

					gr.DrawString(flagText, this._ldSettings.Font, this._ldSettings.ObjectBrush, tx, ty);
				}
			}
		}

		/// <summary>
		/// Draws an open pentagon like an arrow pointing right: top-left, top-right, a tip at wire
		/// height one hOffset further right, bottom-right, then back to top-left. It is 2*offset
		/// tall, half the cell height.
		/// </summary>
		protected virtual void DrawLabel(Graphics gr, ValmeTixLDLabel obj, Rectangle rc, bool first)
		{
			int offset = rc.Height / 4;
			int vPos = rc.Bottom - offset;

			int hOffset = rc.Width / 5;

			// As with coils, a row that is not first gets a rising stroke, but a first row gets no
			// leftward extension.
			if (!first)
			{
				gr.DrawLine(this._ldSettings.ObjectPen, rc.Left, vPos, rc.Left, vPos - rc.Height);
			}

			gr.DrawLine(this._ldSettings.ObjectPen, rc.Left, vPos, rc.Left + hOffset, vPos);

			PointF[] pts = new PointF[6];

			string lblText = string.Empty;

			// With a network, the body width follows the measured label text, which is padded 2
			// pixels and centred on the wire. Without one, the body is 3*hOffset wide and has no
			// text.
			if (obj.Network != null)
			{
				lblText = obj.Network.LabelText;

				SizeF strSize = gr.MeasureString(lblText, this._ldSettings.Font);

				pts[0] = new PointF(rc.Left + hOffset, vPos - offset);
				pts[1] = new PointF(pts[0].X + strSize.Width, pts[0].Y);
				pts[2] = new PointF(pts[1].X + hOffset, vPos);
				pts[3] = new PointF(pts[1].X, vPos + offset);
				pts[4] = new PointF(pts[0].X, pts[3].Y);
				pts[5] = new PointF(pts[0].X, pts[0].Y);

				gr.DrawString(lblText, this._ldSettings.Font, this._ldSettings.ObjectBrush, pts[0].X + 2, vPos - (strSize.Height / 2));
			}
			else
			{
				pts[0] = new PointF(rc.Left + hOffset, vPos - offset);
				pts[1] = new PointF(pts[0].X + (hOffset * 3), pts[0].Y);
				pts[2] = new PointF(pts[1].X + hOffset, vPos);
				pts[3] = new PointF(pts[1].X, vPos + offset);
				pts[4] = new PointF(pts[0].X, pts[3].Y);
				pts[5] = new PointF(pts[0].X, pts[0].Y);
			}

			gr.DrawLines(this._ldSettings.ObjectPen, pts);
		}

		/// <summary>
		/// Draws nothing in this class; a subclass may override it.
		/// </summary>
		protected virtual void DrawReturn(Graphics gr, ValmeTixLDLabel obj, Rectangle rc, bool first)
		{
		}

		/// <summary>
		/// Function blocks reach this method through DrawObject but draw nothing unless a subclass
		/// overrides it.
		/// </summary>
		protected virtual void DrawFunctionBlock(Graphics gr, ValmeTixLDFbBlock obj, Rectangle rc, bool first)
		{
		}

		#endregion // Drawing Methods
	}

	#endregion // ValmeTixLDBaseRenderer class

	#region NetworkItem class

	public class NetworkItem
	{
		public ValmeTixLDNetwork Network { get; set; }

		public NetworkItem()
		{
		}

		/// <summary>
		/// Returns "Label(Id)", for example "Start(3)", or "n/a" when no network is set.
		/// </summary>
		public override string ToString()
		{
			if (this.Network == null) return "n/a";

			return this.Network.Label + "(" + this.Network.Id.ToString() + ")";
		}
	}

	#endregion // NetworkItem class
}
