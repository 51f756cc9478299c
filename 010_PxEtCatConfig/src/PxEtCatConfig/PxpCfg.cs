/*
 * Plain data for the master configuration: Info carries the four frame fields that
 * MasterCs.AddInfo displays, and InitCmd carries one initialization command with its field
 * strings, an index and a growing list of transitions. Every value is a string except IndexInit,
 * and no property checks or converts what it stores.
 */
using System;
using System.Collections.Generic;

namespace PxEtCatConfig
{
/// <summary>
/// Classe di controllo parametri Master
/// </summary>
    class Info
    {
        private string m_Destination;
        private string m_Source;
        private string m_EtherType;
        private string m_Name;

        public string Destination
        {
            get {return m_Destination; }
            set {m_Destination = value; }
        }
        public string Source
        {
            get { return m_Source; }
            set { m_Source = value; }
        }
        public string EtherType
        {
            get { return m_EtherType; }
            set { m_EtherType = value; }
        }
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }
    }
    //******************************************************************************
/// <summary>
/// Classe di controllo buffer di inizializzazzione
/// </summary>
    class InitCmd
    {
        /// <summary>
        /// Null until the first AddTransition; later calls replace the array rather than resize it.
        /// </summary>
        private string[] m_Transition;
        private string m_BeforeSlave;
        private string m_Comment;
        private string m_Requires;
        private string m_Cmd;
        private string m_Adp;
        private string m_Ado;
        private string m_Data;
        private string m_Retries;
        private string m_DataLength;
        private string m_Cnt;
        private string m_Ccs;
        private string m_ValidateData;
        private string m_ValidateDataMask;
        private string m_ValidateTimeOut;
        private string m_Addr;
        private int m_IndexInit;
        /// <summary>
        /// Aggiunge gli stati ross &lt; pre &lt; saf &lt; ops fino al massimo stato
        /// consentito
        /// </summary>
        /// <param name="Value">1 = INIT, 2 = PREOP, 4 = SAFEOP, 8 = OP</param>
        public void AddTransition(string Value)
        {
            // The first call creates a one-element array.
            if (m_Transition == null)
            {
                m_Transition = new string[1];
                m_Transition[0] = Value;
            }
            else
            {
                // Later calls build an array one longer, copy the old entries, append Value, then
                // copy again into a fresh array; each call costs time linear in the count, and the
                // call order is kept.
                string[] Temp = new string[m_Transition.Length + 1];
                m_Transition.CopyTo(Temp, 0);
                Temp[Temp.Length - 1] = Value;
                m_Transition = new string[Temp.Length];
                Temp.CopyTo(m_Transition, 0);
            }
        }
        //******************************************************************************
        public int IndexInit
        {
            // MasterCs shows this only as the number in the node label "InitCmd(n)".
            get { return m_IndexInit; }
            set { m_IndexInit = value; }
        }
        public string Addr
        {
            get { return m_Addr; }
            set { m_Addr = value; }
        }
        public string Ccs
        {
            get { return m_Ccs; }
            set { m_Ccs = value; }
        }
        /// <summary>
        /// Read-only, but it returns the array itself, so callers can change elements; new
        /// transitions are added through AddTransition.
        /// </summary>
        public string[] Transition
        {
            get { return m_Transition; }
        }
        public string ValidateData
        {
            get { return m_ValidateData; }
            set { m_ValidateData = value; }
        }
        public string ValidateDataMask
        {
            get { return m_ValidateDataMask; }
            set { m_ValidateDataMask = value; }
        }
        public string ValidateTimeOut
        {
            get { return m_ValidateTimeOut; }
            set { m_ValidateTimeOut = value; }
        }
        public string BeforeSlave
        {
            get { return m_BeforeSlave; }
            set { m_BeforeSlave = value; }
        }
        public string Comment
        {
            get { return m_Comment; }
            set { m_Comment = value; }
        }
        public string Requires
        {
            get { return m_Requires; }
            set { m_Requires = value; }
        }
        public string Cmd
        {
            get { return m_Cmd; }
            set { m_Cmd = value; }
        }
        public string Cnt
        {
            get { return m_Cnt; }
            set { m_Cnt = value; }
        }
        public string Adp
        {
            get { return m_Adp; }
            set { m_Adp = value; }
        }
        public string Ado
        {
            get { return m_Ado; }
            set { m_Ado = value; }
        }
        public string Data
        {
            get { return m_Data; }
            set { m_Data = value; }
        }
        public string DataLength
        {
            get { return m_DataLength; }
            set { m_DataLength = value; }
        }
        public string Retries
        {
            get { return m_Retries; }
            set { m_Retries = value; }
        }
    }


}
