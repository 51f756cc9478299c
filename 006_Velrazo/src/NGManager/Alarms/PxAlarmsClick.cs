/*
 * Declares AlarmsClick, a handler delegate taking a sender and plain EventArgs.
 */
namespace Velrazo.NGManager.Alarms
{
    #region  Using statements.

    using System;

    #endregion

    public delegate void AlarmsClick(object sender, EventArgs e);
}
