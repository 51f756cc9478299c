/*
 * Declares an alarm-source contract with a communication status flag, named integer reads,
 * alarm-list reads and alarm reset, plus an EventArgs delegate.
 */
using System;

namespace Velrazo.Core.NGManagers
{
    public delegate void AlarmsUpdates(object sender, EventArgs args);
    public interface IPxAlarmsProvider
    {
        bool CommunicationOk
        {
            get;
        }

        int ReadValue(string varName);
        PxAlarmsDataList ReadCanAlarms();
        void ResetAlarms();
    }
}
