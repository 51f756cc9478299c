namespace Velrazo
{
    #region  Using statements.

    using System;

    #endregion

    #region  Delegate statements.

    /// <summary>
    /// Method delegate hook to ValueSended event.
    /// </summary>
    public delegate void ValueSended(object sender, EventArgs e);

    #endregion
}
