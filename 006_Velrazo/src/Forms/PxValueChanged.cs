namespace Velrazo.Forms
{
    #region  Using statements.

    using System;

    #endregion

    #region  Delegate statements.

    /// <summary>
    /// Method delegate hook to PxValueChanged event.
    /// </summary>
    public delegate void PxValueChanged(object sender, EventArgs e);

    #endregion
}
