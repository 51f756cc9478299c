/*
 * Declares log-level bit flags and a log appender contract that writes typed entries and splits a
 * log object into strings.
 */
using System;

namespace Velrazo.Core.Services.Log
{
    [Flags]
    public enum LogEnableFlag
    {
        leFatalError = 0x1,
        leError = 0x2,
        leWarning = 0x4,
        leInfo = 0x8,
        leDebug = 0x10,
        leWrite = 0x20,
        /// <summary>
        /// 0x3f is the OR of the six flags above: 1+2+4+8+16+32 = 63.
        /// </summary>
        leAll= 0x3f
    }

    public interface IPxLogAppender
    {
        bool IsWriteDateEnabled { get; set; }
        void Write(string type, object message, Exception exception);
        string[] SplitLog(object log);
    }
}
