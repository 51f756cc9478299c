/*
 * Appends one text line per message to a file, in the same layout as the debug appender. The
 * constructor rejects a null or empty name and, when append is false, deletes an existing file
 * once. Write then opens the file, appends and closes it on every call, so no handle is held
 * between messages. PxLogService calls Write under its lock, which keeps lines from different
 * threads apart.
 */
using System;
using System.IO;

namespace Velrazo.Core.Services.Log
{
    public class PxFileLogAppender : PxLogAppenderBase
    {
        #region Variables

        private string _filename = string.Empty;

        #endregion

        #region Constructors

        public PxFileLogAppender(string filename, bool append)
        {
            if (string.IsNullOrEmpty(filename) == true)
            {
                throw new ArgumentNullException("Nome del file di log non valido");
            }

            _filename = filename;

            if ((append == false) && (File.Exists(_filename) == true))
            {
                File.Delete(_filename);
            }
        }

        #endregion

        #region IPxLogAppender Methods

        public override void Write(string type, object message, Exception exception)
        {
            // Opening with append true creates the file if it is missing.
            StreamWriter output = new StreamWriter(_filename, true);

            if(output == null)
            {
                throw new ApplicationException("Stream di scrittura non valido");
            }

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
                text += exception.ToString();
            }

            output.WriteLine(text);
            output.Flush();
            output.Close();
        }

        #endregion
    }
}
