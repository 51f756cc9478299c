/*
 * Declares two handler delegates: one receives SubItemEndEditingEventArgs, the other
 * SubItemEventArgs.
 */
namespace Velrazo.NGManager.Parameters
{
    #region  Using statements.

    using System;

    #endregion
    #region  Delegate Statements.

    public delegate void SubItemEndEditingEventHandler(object sender, SubItemEndEditingEventArgs e);

    public delegate void SubItemEventHandler(object sender, SubItemEventArgs e);

    #endregion
}
