/*
 * Declares three handler delegates that share one signature, each passing a PxPagerEventArgs with
 * the sender.
 */
namespace Velrazo.NGManager.OperatorPanel
{
    #region  Using statements.

    using System;

    #endregion
    #region  Delegate Statements.
    public delegate void PageAdded(object sender, PxPagerEventArgs e);
    public delegate void PageChanged(object sender, PxPagerEventArgs e);
    public delegate void PageChanging(object sender, PxPagerEventArgs e);

    #endregion
}
