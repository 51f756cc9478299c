namespace Velrazo.Exceptions
{
    #region  Using statements.

    using System;

    #endregion

    #region  Delegate statements.

    /// <summary>
    /// Method delegate hook to SendData event.
    /// </summary>
    public delegate void SendData(object sender, string mailto, string mailobject, string mailbody, string attachname);

    #endregion
}
