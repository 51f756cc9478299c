namespace Velrazo.Exceptions
{
    #region  Using statements.

    using System;

    #endregion

    #region  Delegate statements.

    /// <summary>
    /// Method delegate hook to CloseApplication event.
    /// </summary>
    public delegate void CloseApplication(object sender, EventArgs e);

    #endregion
}
