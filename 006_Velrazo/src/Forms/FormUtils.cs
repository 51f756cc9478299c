/*
 * Places a form either at a given point or centred on the primary screen's working area; any other
 * position value leaves Location unchanged.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Velrazo.Forms
{
    public static class FormUtils
    {
        public enum FormStartPosition
        {
            Manual = 0,
            CenterScreen = 1
        }

        public static void SetFormStartPosition(Form frm, Point startPos, FormStartPosition pos)
        {
            if (frm == null) { return; }
            if (pos == FormStartPosition.Manual)
            {
                frm.Location = startPos;
            }
            else if (pos == FormStartPosition.CenterScreen)
            {
                // For a 1920x1040 working area and a 338x117 form this gives (960-169, 520-58) =
                // (791, 462), using integer halves.
                frm.Location = new Point(
                    Screen.PrimaryScreen.WorkingArea.Width / 2 - frm.Width / 2,
                    Screen.PrimaryScreen.WorkingArea.Height / 2 - frm.Height / 2);
            }
        }
    }
}
