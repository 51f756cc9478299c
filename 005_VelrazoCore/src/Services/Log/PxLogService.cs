/*
 * Static logging front end. Each level method checks its Is…Enabled flag and, if set, calls Write,
 * which holds a lock while passing the level label ("DEBUG", "INFO", "WARN", "ERROR", "FATAL") to
 * every appender in Appenders. EnableFlag turns a bit mask into those flags. IsWriteDateEnabled
 * copies its value onto the appenders registered at that moment. Initialize registers an appender
 * and resets the flags.
 */
using System;

namespace Velrazo.Core.Services.Log
{
    public static class PxLogService
    {
        #region Variables

        /// <summary>
        /// Serializes Write across threads so appenders get one message at a time.
        /// </summary>
        private static object _lockObj = new object();
        private static PxAppendersCollection _appenders = new PxAppendersCollection();
        /// <summary>
        /// The level properties start false even though this field holds leAll, so nothing is
        /// logged until Initialize or an EnableFlag assignment runs the setter.
        /// </summary>
        private static int _enableFlag = (int)LogEnableFlag.leAll;
        private static bool _isWriteDataEnabled = true;

        #endregion

        #region Functions

        /// <summary>
        /// Each call adds another appender, and the same appender added twice writes each message
        /// twice. Each call also resets the levels to leAll, undoing an earlier EnableFlag.
        /// </summary>
        public static void Initialize(IPxLogAppender appender)
        {
            if (appender != null)
            {
                Appenders.Add(appender);
            }

            // Running the setter here also pushes the date setting it derives to every appender,
            // including the one just added.
            EnableFlag = (int)LogEnableFlag.leAll;
        }

        private static void Write(string type, object message, Exception exception)
        {
            lock (_lockObj)
            {
                foreach (IPxLogAppender appender in Appenders)
                {
                    // An exception from one appender leaves Write, so the appenders after it miss
                    // this message.
                    appender.Write(type, message, exception);
                }
            }
        }

        #endregion

        #region Properties

        public static PxAppendersCollection Appenders
        {
            get
            {
                return _appenders;
            }
        }

        /// <summary>
        /// A bit mask of LogEnableFlag. Every flag is cleared and then set from the bits, so bits not
        /// given are turned off. Error|Fatal enables only those two levels and turns timestamps off
        /// for every appender.
        /// </summary>
        public static int EnableFlag
        {
            get
            {
                return _enableFlag;
            }

            set
            {
                // The raw value is kept as given, so the getter also returns bits that match no
                // flag.
                _enableFlag = value;

                IsFatalEnabled = false;
                IsErrorEnabled = false;
                IsWarnEnabled = false;
                IsInfoEnabled = false;
                IsDebugEnabled = false;
                IsWriteDateEnabled = false;

                if ((value & (int)LogEnableFlag.leFatalError) != 0)
                {
                    IsFatalEnabled = true;
                }

                if ((value & (int)LogEnableFlag.leError) != 0)
                {
                    IsErrorEnabled = true;
                }

                if ((value & (int)LogEnableFlag.leWarning) != 0)
                {
                    IsWarnEnabled = true;
                }

                if ((value & (int)LogEnableFlag.leInfo) != 0)
                {
                    IsInfoEnabled = true;
                }

                if ((value & (int)LogEnableFlag.leDebug) != 0)
                {
                    IsDebugEnabled = true;
                }
                
                if ((value & (int)LogEnableFlag.leWrite) != 0)
                {
                    IsWriteDateEnabled = true;
                }
            }
        }

        public static bool IsDebugEnabled
        {
            get;
            set;
        }

        public static bool IsInfoEnabled
        {
            get;
            set;
        }

        public static bool IsWarnEnabled
        {
            get;
            set;
        }

        public static bool IsErrorEnabled
        {
            get;
            set;
        }

        public static bool IsFatalEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// The getter returns the service's own value; an appender added after the last assignment
        /// keeps its own setting until the next one.
        /// </summary>
        public static bool IsWriteDateEnabled
        {
            get
            {
                return _isWriteDataEnabled;
            }

            set
            {
                _isWriteDataEnabled = value;

                foreach (IPxLogAppender appender in Appenders)
                {
                    appender.IsWriteDateEnabled = value;
                }
            }
        }
                
        #endregion

        #region Debug Methods

        public static void Debug(object message)
        {
            if (IsDebugEnabled)
            {
                Write("DEBUG", message, null);
            }
        }

        /// <summary>
        /// string.Format runs before the level check, so formatting is done, and a bad format still
        /// throws, even when the level is off.
        /// </summary>
        public static void DebugFormatted(string format, params object[] args)
        {
            Debug(string.Format(format, args));
        }
        
        #endregion

        #region Info Methods

        public static void Info(object message)
        {
            if (IsInfoEnabled)
            {
                Write("INFO", message, null);
            }
        }

        public static void InfoFormatted(string format, params object[] args)
        {
            Info(string.Format(format, args));
        }

        #endregion

        #region Warn Methods
        
        /// <summary>
        /// Forwards with no exception; Error and Fatal overloads do the same.
        /// </summary>
        public static void Warn(object message)
        {
            Warn(message, null);
        }

        public static void Warn(object message, Exception exception)
        {
            if (IsWarnEnabled)
            {
                Write("WARN", message, exception);
            }   
        }

        public static void WarnFormatted(string format, params object[] args)
        {
            Warn(string.Format(format, args));
        }
        
        #endregion

        #region Error Methods
        
        public static void Error(object message)
        {
            Error(message, null);
        }

        public static void Error(object message, Exception exception)
        {
            if (IsErrorEnabled)
            {
                Write("ERROR", message, exception);
            }   
        }

        public static void ErrorFormatted(string format, params object[] args)
        {
            Error(string.Format(format, args));
        }
        #endregion

        #region Fatal Methods
        
        public static void Fatal(object message)
        {
            Fatal(message, null);
        }

        public static void Fatal(object message, Exception exception)
        {
            if (IsFatalEnabled)
            {
                Write("FATAL", message, exception);
            }   
        }

        public static void FatalFormatted(string format, params object[] args)
        {
            Fatal(string.Format(format, args));
        }

        #endregion
    }
}
