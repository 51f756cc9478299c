/*
 * Holds a bit start and a bit length as unparsed strings. The constructor sets both through the
 * properties, and SlaveCs.AddProcessData shows them under Send or Recv nodes.
 */
using System;

namespace PxEtCatConfig
{
    class Send
    {
        string m_BitStart;
        string m_BitLength;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="BitS"></param>
        /// <param name="BitL"></param>
        public Send(String BitS,String BitL)
        {
            BitStart = BitS;
            BitLength = BitL;            
        }

        public string BitStart
        {
            set { m_BitStart = value; }
            get { return m_BitStart; }
        }

        public string BitLength
        {
            set { m_BitLength = value; }
            get { return m_BitLength; }
        }
    }
}
