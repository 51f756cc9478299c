namespace Velrazo
{
    #region  Using statements.

    using System;
    using System.ComponentModel;

    #endregion

    #region  Delegate statements.

    /// <summary>
    /// Method delegate hook to BeforeChange event.
    /// </summary>
    public delegate void BeforeChange(object sender, CancelEventArgs e);

    #endregion
}
