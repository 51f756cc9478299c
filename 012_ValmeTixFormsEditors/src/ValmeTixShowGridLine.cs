/*
 * Flag set choosing which grid lines show; Both equals Horizontal | Vertical.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace ValmeTix.Forms.Editors
{
    [Flags]
    public enum ValmeTixShowGridLine
    {
        None = 0,
        Horizontal = 1,
        Vertical = 2,
        Both = 3,
    }
}
