/*
 * Declares seven handler delegate types. Six pass a PxPowerSubclasserEventArgs; RepeatData takes a
 * plain EventArgs and so carries no extra data.
 */
namespace Velrazo.Forms
{
    #region  Using statements.

    using System;

    #endregion

    #region  Delegate Statements.

    public delegate void QueryStandby(object sender, PxPowerSubclasserEventArgs e);
    public delegate void QuerySuspend(object sender, PxPowerSubclasserEventArgs e);
    public delegate void RepeatData(object sender, EventArgs e);
    public delegate void ResumeAutomatic(object sender, PxPowerSubclasserEventArgs e);
    public delegate void ResumeStandby(object sender, PxPowerSubclasserEventArgs e);
    public delegate void ResumeSuspend(object sender, PxPowerSubclasserEventArgs e);
    public delegate void Suspend(object sender, PxPowerSubclasserEventArgs e);

    #endregion
}
