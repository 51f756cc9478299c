namespace Velrazo.Forms
{
    #region  Using statements.

    using System;
    using System.ComponentModel;

    #endregion

    #region  Delegate statements.

    /// <summary>
    /// Method delegate hook to CheckedChanging event.
    /// </summary>
    public delegate void CheckedChanging(object sender, CancelEventArgs e);

    #endregion
}
