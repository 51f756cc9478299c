namespace Velrazo
{
    #region  Using statements.

    using System;

    #endregion

    #region  Delegate statements.

    /// <summary>
    /// Method delegate hook to ValueChanged event.
    /// </summary>
    public delegate void ValueChanged(object sender, EventArgs e);

    #endregion
}
