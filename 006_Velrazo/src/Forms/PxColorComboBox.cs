/*
 * Turns a combo box into a colour picker: each entry is drawn as a filled swatch of its item's
 * colour instead of text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
namespace Velrazo.Forms
{
	public class PxColorComboBox : ComboBox
	{
		public PxColorComboBox()
		{
			this.DrawMode = DrawMode.OwnerDrawFixed ;
		}

        /// <summary>
        /// Every item must be a PxColorComboBoxItem, or the cast fails. An index below zero draws
        /// the background only, and the swatch is inset one pixel from the item bounds.
        /// </summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            base.OnDrawItem(e);
            e.DrawBackground();
            if (e.Index < 0) { return; }
            Brush  color = new SolidBrush (((PxColorComboBoxItem)Items[e.Index]).ForeColor);
            Rectangle self = new Rectangle (e.Bounds.Left +1, e.Bounds.Top +1, e.Bounds.Width -2, e.Bounds.Height -2);
            e.Graphics.FillRectangle(color, self);
        }
	}
	
	public class PxColorComboBoxItem
	{
		private Color foreColor = Color.Black;

		public PxColorComboBoxItem()
		{
		}
		public PxColorComboBoxItem (Color pColor)
		{
			this.foreColor = pColor;
		}
		#region Definiciones de métodos
        public Color ForeColor
        {
            get { return foreColor; }
            set { foreColor = value; }
        }
		/// <summary>
		/// Returns the colour's own text form, which the combo box uses as the item's text.
		/// </summary>
		public override string ToString ()
		{
			return this.ForeColor.ToString();
		}
		#endregion
	}

}
