/*
 * Static drawing helpers. One scales a colour's RGB by a percentage. One draws a bevel border that
 * looks raised or pressed. A process-wide transparent colour setting defaults to black.
 */
namespace Velrazo.Drawing
{
    #region  Using staments.

    using System.Windows.Forms;

    #endregion

    public class PxDrawingUtils    {

        #region Static Methods.

        /// <summary>
        /// Each channel is multiplied by perc/100, clamped to 0..255 and truncated. (100,200,50) at
        /// 150 gives (150,255,75), because 300 is clamped. Any negative perc gives black. The
        /// three-argument FromArgb makes the result fully opaque, so the base colour's alpha is
        /// dropped.
        /// </summary>
        public static System.Drawing.Color CalculateColor(System.Drawing.Color baseClr, double perc) {
            
            double r = (double)baseClr.R * perc / 100;
            double g = (double)baseClr.G * perc / 100;
            double b = (double)baseClr.B * perc / 100;
             
            if (r < 0) r = 0;
            if (r > 255) r = 255;
            if (g < 0) g = 0;
            if (g > 255) g = 255;
            if (b < 0) b = 0;
            if (b > 255) b = 255;
            return System.Drawing.Color.FromArgb((int)r, (int)g, (int)b);
        }

        /// <summary>
        /// Pressed gives black top and left edges with light gray bottom and right edges; unpressed
        /// draws all four edges gray. Right and bottom lines are drawn at Right-1 and Bottom-1
        /// because those bounds are exclusive. Corner pixels are left out. doubleBorder repeats the
        /// ring one pixel inward.
        /// </summary>
        public static void DrawBorder(System.Drawing.Graphics gr, System.Drawing.Rectangle rc, bool pressed, bool doubleBorder) {
            if (gr == null) return;
            System.Drawing.Pen p1 = new System.Drawing.Pen(System.Drawing.Color.LightGray, 1);
            System.Drawing.Pen p2 = new System.Drawing.Pen(System.Drawing.Color.Gray, 1);
            System.Drawing.Pen p4 = new System.Drawing.Pen(System.Drawing.Color.Black, 1);
            System.Drawing.Pen p5 = new System.Drawing.Pen(System.Drawing.Color.DarkGray, 1);
            if (pressed) {
                gr.DrawLine(p4, rc.Left, rc.Bottom - 2, rc.Left, rc.Top + 1);
                gr.DrawLine(p4, rc.Left + 1, rc.Top, rc.Right - 2, rc.Top);
                gr.DrawLine(p1, rc.Right - 1, rc.Top + 1, rc.Right - 1, rc.Bottom - 2);
                gr.DrawLine(p1, rc.Right - 2, rc.Bottom - 1, rc.Left + 1, rc.Bottom - 1);
                if (doubleBorder) {
                    gr.DrawLine(p4, rc.Left + 1, rc.Bottom - 3, rc.Left + 1, rc.Top + 1);
                    gr.DrawLine(p4, rc.Left + 1, rc.Top + 1, rc.Right - 3, rc.Top + 1);
                    gr.DrawLine(p1, rc.Right - 2, rc.Top + 1, rc.Right - 2, rc.Bottom - 2);
                    gr.DrawLine(p1, rc.Right - 2, rc.Bottom - 2, rc.Left + 1, rc.Bottom - 2);
                }
            } else {
                gr.DrawLine(p2, rc.Left, rc.Bottom - 2, rc.Left, rc.Top + 1);
                gr.DrawLine(p2, rc.Left + 1, rc.Top, rc.Right - 2, rc.Top);
                gr.DrawLine(p2, rc.Right - 1, rc.Top + 1, rc.Right - 1, rc.Bottom - 2);
                gr.DrawLine(p2, rc.Right - 2, rc.Bottom - 1, rc.Left + 1, rc.Bottom - 1);
                if (doubleBorder) {
                    gr.DrawLine(p1, rc.Left + 1, rc.Bottom - 3, rc.Left + 1, rc.Top + 1);
                    gr.DrawLine(p1, rc.Left + 1, rc.Top + 1, rc.Right - 3, rc.Top + 1);
                    gr.DrawLine(p1, rc.Right - 2, rc.Top + 1, rc.Right - 2, rc.Bottom - 2);
                    gr.DrawLine(p1, rc.Right - 2, rc.Bottom - 2, rc.Left + 1, rc.Bottom - 2);
                }
            }
            p2.Dispose();
            p1.Dispose();
            p4.Dispose();
            p5.Dispose();
        }


        #endregion

        #region Static Properties.

        /// <summary>
        /// Gets or sets the Transparent color.
        /// </summary>
        public static System.Drawing.Color TransparentColor {
            get { return _transparentColor; }

            set { _transparentColor = value; }
        }
        #endregion

        #region Is Member variables.
        /// <summary>
        /// Static, so one value is shared by every user in the process until someone sets it.
        /// </summary>
        static System.Drawing.Color _transparentColor = System.Drawing.Color.Black;
        #endregion
    }
}
