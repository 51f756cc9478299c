using System;
using System.Diagnostics;

namespace Velrazo.Core.Diagnostics
{
    /// <summary>
    /// Simple class to execute and control an external process
    /// </summary>
    public class PxProcess : Process
    {
        private int _timeOut = 0;

        public int TimeOut
        {
            get { return _timeOut; }
            set { _timeOut = value; }
        }

        private bool _redirectOutput = false;

        /// <summary>
        /// if true redirect standard output of external process to an
        /// implementation of IPxProcessOutput interface
        /// </summary>
        public bool RedirectOutput
        {
            get { return _redirectOutput; }
            set { _redirectOutput = value; }
        }

        private IPxProcessOutput _processOutput = null;

        /// <summary>
        /// The redirected standard output device
        /// </summary>
        public IPxProcessOutput ProcessOutput
        {
            get { return _processOutput; }
            set { _processOutput = value; }
        }

        /// <summary>
        /// Execute an external process in a separate usermode process
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="quotedArgs"></param>
        /// <returns></returns>
        public int RunExecutable(String fileName, String quotedArgs)
        {
            try
            {
                StartInfo.FileName = fileName;
                StartInfo.Arguments = quotedArgs;
                StartInfo.UseShellExecute = false;
                if (!RedirectOutput)
                {
                    StartInfo.CreateNoWindow = false;
                    StartInfo.RedirectStandardOutput = false;
                }
                else
                {
                    StartInfo.CreateNoWindow = true;
                    StartInfo.RedirectStandardOutput = true;
                    // The handler is added on every call, so reusing this object with redirection
                    // writes each line more than once.
                    OutputDataReceived += ProcessOutputHandler;
                }

                Start();

                Int32 res = 0;

                if (RedirectOutput)
                {
                    // Asynchronous reading starts after Start, which the Process class requires.
                    BeginOutputReadLine();
                }

                if (_timeOut <= 0) // no time out
                {
                    WaitForExit();
                    res = ExitCode;
                }
                else if (!WaitForExit(TimeOut))
                {
                    // 999 marks a timeout. The child process is killed before Close, unless it
                    // ended since the wait.
                    try
                    {
                        Kill();
                    }
                    catch (InvalidOperationException)
                    {
                    }
                    res = 999;
                }
                else
                {
                    // Wait again without a limit so that asynchronous output is drained.
                    WaitForExit();
                    res = ExitCode;
                }

                Close();

                return res;
            }
            catch (Exception e)
            {
                if (ProcessOutput != null)
                {
                    ProcessOutput.Write(e.Message);
                }
            }

            // -1 reports a failure to start or run, and the error message goes to ProcessOutput if
            // set.
            return -1;
        }

        void ProcessOutputHandler(object sendingProcess, DataReceivedEventArgs outLine)
        {
            // Empty lines and the final null end-of-stream signal are not forwarded.
            if (!String.IsNullOrEmpty(outLine.Data) && (ProcessOutput != null))
            {
                ProcessOutput.WriteLine(outLine.Data);
            }
        }
    }
}
