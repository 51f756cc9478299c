/*
 * Static GDI+ helpers. One builds a rounded-rectangle GraphicsPath from four corner arcs. The
 * other draws a one- or two-pixel bevel border whose colours show a raised or pressed state.
 * Nothing is kept between calls.
 */
using System.Drawing.Drawing2D;

namespace Velrazo.Drawing
{
    using System.Drawing;
    using System.Drawing.Imaging;

    public class GraphUtils
    {

        #region Construct

        public GraphUtils() {
        }

        #endregion

        /// <summary>
        /// Each corner is a quarter arc in a square box of side radius*ratio*2, moved clockwise
        /// from top-left to bottom-left. GraphicsPath joins consecutive arcs with straight edges,
        /// and CloseFigure joins the last arc to the first. For rect (0,0,100,50) with radius 5 and
        /// ratio 1, the boxes are 10 wide at (0,0), (90,0), (90,40) and (0,40). The returned path
        /// is new and owned by the caller.
        /// </summary>
        public static GraphicsPath RoundedRect(RectangleF rect, float radius, float ratio) {

            RectangleF r = rect;
            float diameter = radius * ratio * 2;
            SizeF sizeF = new SizeF(diameter, diameter);
            RectangleF arc = new RectangleF(r.Location, sizeF);
            GraphicsPath path = new GraphicsPath();
            path.AddArc(arc, 180, 90);
            arc.X = r.Right - diameter;
            path.AddArc(arc, 270, 90);
            arc.Y = r.Bottom - diameter;
            path.AddArc(arc, 0, 90);
            arc.X = r.Left;
            path.AddArc(arc, 90, 90);
            path.CloseFigure();
            return path;
        }

        #region *** Draw Border ***

        /// <summary>
        /// When pressed, the top and left edges are black and the bottom and right light gray,
        /// which looks sunken; otherwise all four edges are gray. The right and bottom edges sit at
        /// Right-1 and Bottom-1 because Rectangle's Right and Bottom are exclusive. Each line stops
        /// one pixel short of the corners. doubleBorder adds a second ring one pixel inside the
        /// first.
        /// </summary>
        public static void DrawBorder(Graphics gr, Rectangle rc, bool pressed, bool doubleBorder) {
            if (gr == null) return;
            Pen p1 = new Pen(System.Drawing.Color.LightGray, 1);
            Pen p2 = new Pen(System.Drawing.Color.Gray, 1);
            Pen p4 = new Pen(System.Drawing.Color.Black, 1);
            Pen p5 = new Pen(System.Drawing.Color.DarkGray, 1);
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
    }
}
