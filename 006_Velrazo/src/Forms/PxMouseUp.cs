namespace Velrazo.Forms
{
    #region  Using statements.

    using System;
    using System.Windows.Forms;

    #endregion

    #region  Delegate statements.

    /// <summary>
    /// Method delegate hook to MouseUp event.
    /// </summary>
    public delegate void PxMouseUp(object sender, MouseEventArgs e);

    #endregion
}
