namespace Velrazo.NGManager.OperatorPanel
{
    #region  Using statements.

    using System;
    using System.ComponentModel;

    #endregion

    #region  Delegate statements.

    /// <summary>
    /// Method delegate hook to AfterNavigate event.
    /// </summary>
    public delegate void AfterNavigate(object sender, EventArgs e);

    /// <summary>
    /// Method delegate hook to BeforeNavigate event.
    /// </summary>
    public delegate void BeforeNavigate(object sender, CancelEventArgs e);

    #endregion
}
