/*
 * Toggle button built on PxButton. Each click flips Checked unless a CheckedChanging handler
 * cancels it, and the checked state picks the body fill color, the image and the border drawing.
 * When Checked actually changes, it lays out image and text through UpdatePositions, repaints, and
 * raises CheckedChanged, in that order.
 */
using System;
using System.Drawing;
using Velrazo.Drawing;

namespace Velrazo.Forms
{
    public class PxCheckButton : PxButton
    {
        private bool _isChecked;
        protected Image _checkedImage;
        #region Constructors
        public PxCheckButton():base()
        {
        }
        #endregion

        #region Properties
        protected Color _checkedColor = SystemColors.Control;
        public Color CheckedColor
        {
            get
            {
                return _checkedColor;
            }
            set
            {
                _checkedColor = value;
                Invalidate();
            }
        }
        protected Color _uncheckedColor = SystemColors.Control;
        public Color UncheckedColor
        {
            get
            {
                return _uncheckedColor;
            }
            set
            {
                _uncheckedColor = value;
                Invalidate();
            }
        }
        public bool Checked
        {
            get
            {
                return _isChecked;
            }
            set
            {
                if (_isChecked != value)
                {
                    _isChecked = value;
                    UpdatePositions();
                    Invalidate();
					RaiseCheckedChanged();
                }
            }
        }

        public Image CheckedImage
        {
            get
            {
                return _checkedImage;
            }
            set
            {
                _checkedImage = value;
                Invalidate();
            }
        }

        #endregion

        #region Base class overrides
        /// <summary>
        /// CheckedChanging runs before the toggle. If a handler sets Cancel, the state stays and
        /// base.OnClick is skipped as well.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
			System.ComponentModel.CancelEventArgs ea = new System.ComponentModel.CancelEventArgs(false); 
			RaiseCheckedChanging(ea);
			if(ea.Cancel) return;

            if (!Checked)
            {
                Checked = true;
            }
            else
            {
                Checked = false;
            }
            base.OnClick(e);
        }
        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseUp(e);
        }
        /// <summary>
        /// Lays out image and text for the current checked state; the Checked setter calls this
        /// before repainting.
        /// </summary>
        protected override void UpdatePositions()
        {
			UpdateImagePosition(this.Checked);
			UpdateTextPosition(this.Checked);
        }
        protected override void DrawBackgroung(Graphics gr)
        {
            base.DrawBackgroung(gr);
        }
        /// <summary>
        /// Fills the client area, inset by 2 pixels per side, with CheckedColor or UncheckedColor,
        /// then draws the border over the full client rectangle. For example, a 75x23 button gets a
        /// 71x19 fill.
        /// </summary>
        protected override void DrawBody(Graphics gr)
        {
            SolidBrush brush = new SolidBrush(UncheckedColor);

            if (Checked) brush = new SolidBrush(CheckedColor);

            Rectangle rc = ClientRectangle;
            rc.Inflate(-2, -2);
            gr.FillRectangle(brush, rc);
            brush.Dispose();

			PxDrawingUtils.DrawBorder(gr, ClientRectangle, Checked , true);
        }

        /// <summary>
        /// Uses CheckedImage only while checked and only when it is set; otherwise it falls back to
        /// Image, and nothing is drawn when neither applies. A drawing failure is shown in a
        /// message box instead of being propagated.
        /// </summary>
        protected override void DrawImage(Graphics gr)
        {
            Image img = this.Image;
            if (Checked && _checkedImage != null) img = _checkedImage;
            if (img == null) return;
			try 
			{
				gr.DrawImage(img, _rcImage);
			}
			catch(Exception e)
			{
				System.Windows.Forms.MessageBox.Show(e.ToString());
			}
        }
        #endregion

		public event EventHandler CheckedChanged; 
		private void RaiseCheckedChanged()
		{
			if(CheckedChanged != null) CheckedChanged(this,EventArgs.Empty); 
		}

		public event CheckedChanging CheckedChanging; 
		private void RaiseCheckedChanging(System.ComponentModel.CancelEventArgs e)
		{
			if(CheckedChanging != null) CheckedChanging(this,e); 
		}
    }
}
