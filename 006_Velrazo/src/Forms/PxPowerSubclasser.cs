/*
 * Turns Windows power-broadcast messages received by a subclassed window into .NET events.
 * ManageWndProc, called from PxSubclasser's window procedure, inspects the WParam of
 * WM_POWERBROADCAST. Query-suspend and query-standby raise events whose handlers may set Cancel,
 * and the answer is written into the message result. Suspend and the three resume notifications
 * are only announced. Other messages and other power codes fall through to the default window
 * procedure.
 */
using System;
using System.Windows.Forms;

namespace Velrazo.Forms
{
    public class PxPowerSubclasser : PxSubclasser
    {
        private const Int32 WM_POWERBROADCAST = 0x0218; 
        private const int PBT_APMQUERYSUSPEND = 0x0000; 
        private const int PBT_APMQUERYSTANDBY = 0x0001; 
        private const int PBT_APMSUSPEND = 0x0004;
        private const int PBT_APMSTANDBY = 0x0005;
        private const int PBT_APMRESUMESUSPEND = 0x0007;
        private const int PBT_APMRESUMESTANDBY = 0x0008;
        private const int PBT_APMRESUMEAUTOMATIC = 0x0012;

        public PxPowerSubclasser()
        {
        }

        /// <summary>
        /// Returning true ends processing in PxSubclasser.WndProc, so the default procedure never
        /// sees the two query messages; every other path returns false and the message is passed
        /// on.
        /// </summary>
        protected override bool ManageWndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case WM_POWERBROADCAST:

                    if ((int)m.WParam == PBT_APMQUERYSUSPEND )
                    {
                        PxPowerSubclasserEventArgs e = new PxPowerSubclasserEventArgs();

                        RaiseQuerySuspend(e);

                        // Convert.ToInt32 maps the negated bool to 1 or 0, so Result is 1 when no
                        // handler cancelled and 0 when one did.
                        m.Result = (IntPtr)Convert.ToInt32(!e.Cancel);

                        return true;
                    }
                    else if ((int)m.WParam == PBT_APMQUERYSTANDBY )
                    {
                        PxPowerSubclasserEventArgs e = new PxPowerSubclasserEventArgs();

                        RaiseQueryStandby(e);

                        m.Result = (IntPtr)Convert.ToInt32(!e.Cancel);

                        return true;
                    }
                    else if ((int)m.WParam == PBT_APMSUSPEND )
                    {
                        // Notifications are raised with fresh args whose Cancel is never read, and
                        // returning false lets the default procedure handle the message too.
                        RaiseSuspend(new PxPowerSubclasserEventArgs());
                        return false;
                    }
                    else if ((int)m.WParam == PBT_APMRESUMEAUTOMATIC)
                    {
                        RaiseResumeAutomatic(new PxPowerSubclasserEventArgs());
                        return false;
                    }
                    else if ((int)m.WParam == PBT_APMRESUMESUSPEND )
                    {
                        RaiseResumeSuspend(new PxPowerSubclasserEventArgs());
                        return false;
                    }
                    else if ((int)m.WParam == PBT_APMRESUMESTANDBY )
                    {
                        RaiseResumeStandby(new PxPowerSubclasserEventArgs());
                        return false;
                    }
                    break;
            }
            return false;
        }

        public event QuerySuspend QuerySuspend;

        public event QueryStandby QueryStandby;

        public event Suspend Suspend;

        public event ResumeSuspend ResumeSuspend;

        public event ResumeStandby ResumeStandby;

        public event ResumeAutomatic ResumeAutomatic;

        /// <summary>
        /// Each Raise method invokes its event synchronously and only when it has subscribers, so
        /// query handlers must set Cancel before returning.
        /// </summary>
        protected void RaiseQuerySuspend(PxPowerSubclasserEventArgs e)
        {
            if (QuerySuspend != null)
            {
                QuerySuspend(this, e);
            }
        }
        protected void RaiseQueryStandby(PxPowerSubclasserEventArgs e)
        {
            if (QueryStandby != null)
            {
                QueryStandby(this, e);
            }
        }
        protected void RaiseSuspend(PxPowerSubclasserEventArgs e)
        {
            if (Suspend != null)
            {
                Suspend(this, e);
            }
        }
        protected void RaiseResumeSuspend(PxPowerSubclasserEventArgs e)
        {
            if (ResumeSuspend != null)
            {
                ResumeSuspend(this, e);
            }
        }
        protected void RaiseResumeStandby(PxPowerSubclasserEventArgs e)
        {
            if (ResumeStandby != null)
            {
                ResumeStandby(this, e);
            }
        }
        protected void RaiseResumeAutomatic(PxPowerSubclasserEventArgs e)
        {
            if (ResumeAutomatic != null)
            {
                ResumeAutomatic(this, e);
            }
        }
    }

    /// <summary>
    /// Event data shared by all six power events; Cancel starts false and is read back only for the
    /// two query messages.
    /// </summary>
    public class PxPowerSubclasserEventArgs : EventArgs
    {
        public PxPowerSubclasserEventArgs()
        {
            this.Cancel = false;
        }

        public bool Cancel { get; set; }
    }
}
