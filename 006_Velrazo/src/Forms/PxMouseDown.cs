namespace Velrazo.Forms
{
    #region  Using statements.

    using System;
    using System.Windows.Forms;

    #endregion

    #region  Delegate statements.

    /// <summary>
    /// Method delegate hook to MouseDow event.
    /// </summary>
    public delegate void PxMouseDown(object sender, MouseEventArgs e);

    #endregion
}
