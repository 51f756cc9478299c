/*
 * Groups a slave's mailbox send and receive settings, a protocol string and its init commands. The
 * Add methods only assign or append. SlaveCs.AddMailBox reads MySend and MyReceive without null
 * checks, so both must be set before it runs.
 */
using System.Collections.Generic;

namespace PxEtCatConfig
{
    class MailBoxs
    {
        public SendMailBox MySend;
        public SendMailBox MyReceive;
        string m_Protocol;
       
        public void AddSend(SendMailBox Mys)
        {
            MySend = Mys;
        }
       
        public void AddReceive(SendMailBox Mys)
        {
            MyReceive = Mys;
        }
       
        public string Protocol
        {
            set { m_Protocol = value; }
            get { return m_Protocol; }
        }
       
        public void AddInitCmd(InitCmdS Init)
        {
            MyInitCmd.Add(Init);
        }
       
        /// <summary>
        /// Created at declaration, so AddInitCmd works without any constructor setup.
        /// </summary>
        IList<InitCmdS> MyInitCmd = new List<InitCmdS>();
       
        public IList<InitCmdS> InitCmd
        {
            get { return MyInitCmd; }
        }
    }
}
