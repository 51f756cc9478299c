
/*
 * Appender that adds nothing to the base, so its Write discards every message.
 */
namespace Velrazo.Core.Services.Log
{
    public class PxDBLogAppender : PxLogAppenderBase
    {
        #region Constructors

        public PxDBLogAppender()
        {
        }	    
	    #endregion
    }
}
