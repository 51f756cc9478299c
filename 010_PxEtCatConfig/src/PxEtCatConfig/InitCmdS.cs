/*
 * Holds one mailbox init command as strings, plus an integer IndexInit and a growable array of
 * transition names. MailBoxs collects these objects. SlaveCs.AddMailBox turns each one into an
 * InitCmd(n) node labeled with IndexInit, with one child per transition followed by children for
 * the other values, and keeps the object in the node's Tag.
 */
using System;
using System.Collections.Generic;

namespace PxEtCatConfig
{
    class InitCmdS
    {
        string[] m_Transition;
        string m_Timeout;
        string m_Comment;
        string m_Ccs;
        string m_Index;
        string m_Cnt;
        string m_BeforeSlave;
        string m_SubIndex;
        string m_Data;
        string m_DataLength;
        string m_Requires;
        string m_ValidateData;
        string m_ValidateDataMask;  
        string m_ValidateTimeOut;

        /// <summary>
        /// Appends one transition, so the array holds values in call order, with duplicates and
        /// nulls kept as given. Example: AddTransition("A") then AddTransition("B") gives
        /// Transition = ["A", "B"].
        /// </summary>
        public void AddTransition(string Value)
        {
            // The array stays null until the first call, so code that reads Transition.Length, as
            // SlaveCs.AddMailBox does, needs at least one transition added first.
            if (m_Transition == null)
            {
                m_Transition = new string[1];
                m_Transition[0]= Value;
                return;
            }

            // Each later call copies everything into an array one element longer and writes the
            // new value last, so n calls do O(n²) copying in total.
            string[] Temp = new string[m_Transition.Length + 1];
            m_Transition.CopyTo(Temp, 0);
            Temp[Temp.Length - 1] = Value;
            m_Transition = new string[Temp.Length];
            Temp.CopyTo(m_Transition, 0);
        }

        /// <summary>
        /// Used only as the number shown in the tree label; nothing checks it against the command's
        /// position in a list.
        /// </summary>
        int m_IndexInit;

        public int IndexInit
        {
            set { m_IndexInit = value; }
            get { return m_IndexInit; }
        }

        public string BeforeSlave
        {
            set { m_BeforeSlave = value; }
            get { return m_BeforeSlave; }
        }

        public string Requires
        {
            set { m_Requires = value; }
            get { return m_Requires; }
        }

        /// <summary>
        /// Read-only property that returns the live array: callers can overwrite entries but must
        /// use AddTransition to add one.
        /// </summary>
        public string[] Transition
        {
            get { return m_Transition; }
        }

        public string ValidateData
        {
            set { m_ValidateData = value; }
            get { return m_ValidateData; }
        }

        public string ValidateDataMask
        {
            set { m_ValidateDataMask = value; }
            get { return m_ValidateDataMask; }
        }

        public string ValidateTimeOut
        {
            set { m_ValidateTimeOut = value; }
            get { return m_ValidateTimeOut; }
        }

        public string Timeout
        {
            set { m_Timeout = value; }
            get { return m_Timeout; }
        }

        public string DataLength
        {
            set { m_DataLength = value; }
            get { return m_DataLength; }
        }
       
       
        public string Comment
        {
            set { m_Comment = value; }
            get { return m_Comment; }
        }

        public string Cnt
        {
            set { m_Cnt = value; }
            get { return m_Cnt; }
        }

        public string Ccs
        {
            set { m_Ccs = value; }
            get { return m_Ccs; }
        }

        public string Index
        {
            set { m_Index = value; }
            get { return m_Index; }
        }

        public string SubIndex
        {
            set { m_SubIndex = value; }
            get { return m_SubIndex; }
        }

        public string Data
        {
            set { m_Data = value; }
            get { return m_Data; }
        }
    }
}
