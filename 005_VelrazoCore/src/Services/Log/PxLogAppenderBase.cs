using System;

namespace Velrazo.Core.Services.Log
{
    /// <summary>
    /// No-op appender that subclasses override. PxLogService sets IsWriteDateEnabled on the
    /// appenders in its list.
    /// </summary>
    public class PxLogAppenderBase : IPxLogAppender
    {
        #region Constructors

        public PxLogAppenderBase()
        {
        }
        #endregion    

        #region IPxLogAppender membri

        public bool IsWriteDateEnabled
        {
            get;
            set;
        }

        public virtual void Write(string type, object message, Exception exception)
        {
        }

        #endregion

        #region IPxLogAppender membri
        /// <summary>
        /// splitta il messaggio di log in un array di stringhe o ritorna null
        /// </summary>
        /// <param name="log"></param>
        /// <returns></returns>
        public virtual string[] SplitLog(object log)
        {
            return null;
        }
        #endregion
    }
}
