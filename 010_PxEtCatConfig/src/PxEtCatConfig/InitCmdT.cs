/*
 * Wraps a list of InitCmd items, created empty in the constructor and returned by reference so
 * callers add to it directly.
 */
using System.Collections.Generic;

namespace PxEtCatConfig
{
    class InitCmdT
    {
        IList<InitCmd> m_InitCmdSlave;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public InitCmdT()
        {
            m_InitCmdSlave = new List<InitCmd>();


        }

        public IList<InitCmd> InitCmdSlave
        {
            get { return m_InitCmdSlave; }
        }
    }
}
