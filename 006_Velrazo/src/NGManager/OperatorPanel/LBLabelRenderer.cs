/*
 * Paints an LBLabel as stacked layers on one Graphics: a full background in BackColor, an inset
 * rounded body in BodyColor, then the text centred on the client rectangle, with an image hook
 * called last. Draw checks its inputs, turns on anti-aliasing and calls the protected layer
 * methods in that order, so each later layer covers the earlier ones. Subclasses can override a
 * single layer.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using Velrazo.Drawing;

namespace Velrazo.NGManager.OperatorPanel
{
    public class LBLabelRenderer : PxControlRendererBase
    {
        public LBLabelRenderer() : base()
        {
        }


        public override void Draw(Graphics Gr)
        {
            if (Gr == null)
                throw new ArgumentNullException("Gr", "Invalid Graphics object");

            if (Label == null)
                throw new NullReferenceException("Invalid 'Button' object");

            RectangleF r = Label.ClientRectangle;
            Gr.SmoothingMode = SmoothingMode.AntiAlias;

            DrawBackground(Gr, r);
            DrawBody(Gr, r);
            DrawText(Gr, r);
            DrawImage(Gr, r);
        }

        protected virtual bool DrawBackground(Graphics Gr, RectangleF rr)
        {
            if (Label == null)
                return false;

            Color c = Label.BackColor;
            SolidBrush b = new SolidBrush(c);
            Pen p = new Pen(c);
            
            Rectangle r = new Rectangle(0, 0, (int)rr.Width, (int)rr.Height);
            Gr.DrawRectangle(p, r);

            Gr.FillRectangle(b, rr);

            b.Dispose();
            p.Dispose();

            return true;
        }

        protected virtual bool DrawBody(Graphics Gr, RectangleF rr)
        {
            if (Label == null)
                return false;

            RectangleF r = rr;
            // Shrinks each side by 5 * DrawRatio. With DrawRatio 2, a 100x40 rectangle becomes
            // 80x20, which leaves a 10-unit band of background around the body.
            r.Inflate((-1f * 5f) * (float)DrawRatio, (-1f * 5f) * (float)DrawRatio);

            SolidBrush b = new SolidBrush(Label.BodyColor);

            GraphicsPath p = GraphUtils.RoundedRect(r, 10f, (float)DrawRatio);

            Gr.FillPath(b, p);

            p.Dispose();
            b.Dispose();

            return true;
        }

        protected virtual bool DrawText(Graphics Gr, RectangleF rr)
        {
            if (Label == null)
                return false;

            SizeF tsz = Gr.MeasureString(Label.Text, Label.Font);

            PointF p = new PointF();
            // Centres the measured string. A 200-wide area and 60-wide text give X = 100 - 30 =
            // 70, and Y is worked out the same way from the heights.
            p.X = rr.Width / 2 - tsz.Width / 2;
            p.Y = rr.Height / 2 - tsz.Height / 2;

            SolidBrush b = new SolidBrush(Label.ForeColor);

            Gr.DrawString(Label.Text, Label.Font, b, p);

            b.Dispose();

            return true;
        }

        protected virtual void DrawImage(Graphics Gr, RectangleF rr)
        {
          
        }

        public LBLabel Label
        {
            get
            {
                // Null when the renderer's Control is not an LBLabel. In that case Draw throws and
                // each layer method returns false.
                return Control as LBLabel;
            }
        }
    }
}
