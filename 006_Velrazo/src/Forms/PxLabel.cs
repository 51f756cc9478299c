/*
 * Label version of PxControl that lays text out by alignment within the whole client area instead
 * of at a measured point, so GDI+ positions and wraps the text inside that rectangle. It keeps
 * PxControl's paint pipeline and adds an optional border drawn over the body fill.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Velrazo.NGManager;
using Velrazo.Drawing;

namespace Velrazo.Forms
{
    public class PxLabel : PxControl
    {
        private RectangleF _rcText;
        private Boolean _showBorder = false;

        public PxLabel()
        {

        }
        public Boolean ShowBorder
        {
            get { return _showBorder; }
            set
            {
                _showBorder = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Shared between layout and drawing: UpdateTextPosition changes it and DrawText reads it.
        /// </summary>
        private StringFormat _sf = new StringFormat();

        /// <summary>
        /// Only sets _rcText and _sf. Nothing is measured, so no Graphics is created and pressed is
        /// ignored. daFill and unknown values keep the alignment from the previous call, or
        /// Near/Near on a new StringFormat.
        /// </summary>
        protected override void UpdateTextPosition(bool pressed)
        {
            _rcText = new RectangleF(0, 0, Width, Height);
            switch (TextAlignment)
            {
                case PxDataAlign.daTopLeft:
                    _sf.Alignment = StringAlignment.Near;
                    _sf.LineAlignment = StringAlignment.Near;
                    break;
                case PxDataAlign.daTopCenter:
                    _sf.Alignment = StringAlignment.Center;
                    _sf.LineAlignment = StringAlignment.Near;
                    break;
                case PxDataAlign.daTopRight:
                    _sf.Alignment = StringAlignment.Far;
                    _sf.LineAlignment = StringAlignment.Near;
                    break;
                case PxDataAlign.daMiddleLeft:
                    _sf.Alignment = StringAlignment.Near;
                    _sf.LineAlignment = StringAlignment.Center;
                    break;
                case PxDataAlign.daMiddleCenter:
                    _sf.Alignment = StringAlignment.Center;
                    _sf.LineAlignment = StringAlignment.Center;
                    break;
                case PxDataAlign.daMiddleRight:
                    _sf.Alignment = StringAlignment.Far;
                    _sf.LineAlignment = StringAlignment.Center;
                    break;
                case PxDataAlign.daBottomLeft:
                    _sf.Alignment = StringAlignment.Near;
                    _sf.LineAlignment = StringAlignment.Far;
                    break;
                case PxDataAlign.daBottomCenter:
                    _sf.Alignment = StringAlignment.Center;
                    _sf.LineAlignment = StringAlignment.Far;
                    break;
                case PxDataAlign.daBottomRight:
                    _sf.Alignment = StringAlignment.Far;
                    _sf.LineAlignment = StringAlignment.Far;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// The border is drawn after the body fill so the fill does not cover it, and before the
        /// image and text.
        /// </summary>
        protected override void DrawBody(Graphics gr)
        {
            base.DrawBody(gr);
            if (ShowBorder)
            {
                PxDrawingUtils.DrawBorder(gr, ClientRectangle, false, true);
            }
        }
        /// <summary>
        /// Uses the whole-control rectangle and the _sf alignment instead of PxControl's _ptText.
        /// </summary>
        protected override void DrawText(Graphics gr)
        {
            SolidBrush br = new SolidBrush(ForeColor);
            gr.DrawString(Text, Font, br, _rcText, _sf);
            br.Dispose();
        }
    }
}
