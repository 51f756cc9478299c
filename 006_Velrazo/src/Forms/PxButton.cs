/*
 * Draws a push button on PxControl that looks pressed while the mouse is held down. Each press and
 * release flips _isPressed, updates the image and text positions, and repaints.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Velrazo.Forms
{
    public class PxButton : PxControl
    {
        protected bool _isPressed;

        public PxButton()
        {
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            _isPressed = true;
            this.UpdatePositions();
            this.Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            _isPressed = false;
            this.UpdatePositions();
            this.Invalidate();
        }

        protected override void UpdatePositions()
        {
            base.UpdateImagePosition(_isPressed);
            base.UpdateTextPosition(_isPressed);
        }

        /// <summary>
        /// The fill is inset by one pixel on each side, so a 75x23 control gets a 73x21 fill at
        /// (1,1), and the border is drawn over the full rectangle after it.
        /// </summary>
        protected override void DrawBody(Graphics gr)
        {
            SolidBrush backBrush = new SolidBrush(BackColor);
            Rectangle r = ClientRectangle;
            r.Inflate(-1,-1);
            gr.FillRectangle(backBrush, r);
            backBrush.Dispose ();
            Velrazo.Drawing.PxDrawingUtils.DrawBorder(gr, ClientRectangle, _isPressed, true);
        }
    }
}
