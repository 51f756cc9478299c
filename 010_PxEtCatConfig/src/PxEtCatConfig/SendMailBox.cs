/*
 * Holds a mailbox area's start, length and polling time as unparsed strings, set by the
 * constructor and changeable later. MailBoxs uses this type for both directions.
 * SlaveCs.AddMailBox shows PollTime only for the receive side, so a send object's PollTime is
 * stored but never displayed.
 */
using System;

namespace PxEtCatConfig
{
    class SendMailBox
    {
        string m_Start;
        string m_Length;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="Starts"></param>
        /// <param name="Lengths"></param>
        /// <param name="PollingTime"></param>
        public SendMailBox(String Starts,String Lengths,String PollingTime)
        {
            Start = Starts;
            Length = Lengths;
            PollTime = PollingTime;
        }

        string m_PollTime;

        public string PollTime
        {
            set { m_PollTime = value; }
            get { return m_PollTime; }
        }

        public string Start
        {
            set { m_Start = value; }
            get { return m_Start; }
        }

        public string Length
        {
            set { m_Length = value; }
            get { return m_Length; }
        }
    }
}
