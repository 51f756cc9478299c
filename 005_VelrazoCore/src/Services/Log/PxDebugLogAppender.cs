/*
 * Sends each log message through System.Diagnostics.Trace as one line of the form type, tab,
 * optional "[date time]" and tab, then message text and exception text.
 */
using System;
using System.Diagnostics;

namespace Velrazo.Core.Services.Log
{
    public class PxDebugLogAppender : PxLogAppenderBase
    {
        #region Constructor

        public PxDebugLogAppender()
        {
            // Trace.AutoFlush is static, so creating this appender turns on flushing for every
            // Trace listener in the process.
            Trace.AutoFlush = true;
        }

        #endregion

        #region Functions

        public override void Write(string type, object message, Exception exception)
        {
            string text = type + "\t";

            if (IsWriteDateEnabled)
            {
                DateTime now = DateTime.Now;
                text += "[" + now.ToShortDateString() + " " + now.ToLongTimeString() + "]\t";
            }

            if (message != null)
            {
                text += message.ToString();
            }

            if (exception != null)
            {
                // The exception text follows the message with no separator.
                text += exception.ToString();
            }

            Trace.WriteLine(text);
        }

        #endregion
    }
}
