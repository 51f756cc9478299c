/*
 * Runs one VTB compile behind the IPxCompiler interface and keeps its results. Compile clears the
 * three result lists, builds a fresh VtbCompNet, calls fnVtbcomp, and copies the returned errors
 * and warnings into the lists exposed by Errors, Warnings and Logs. Progress goes out through the
 * events: CompileStarting first, then CompileFailed or CompileTeminated at the end. An exception
 * during compilation becomes entries in the error and log lists instead of propagating.
 */
using System;

namespace EvvaTo.Compilers.VTB
{
    public class VTBCompiler : IPxCompiler
    {
        public VTBCompiler()
        {
        }

        public PxBuildErrorList _errors = new PxBuildErrorList();
        public PxBuildErrorList _warnings = new PxBuildErrorList();
        public PxBuildErrorList _logs = new PxBuildErrorList();

        #region Function to return result for Build environment

        public PxBuildErrorList Errors
        {
            get
            {
                return _errors;
            }
        }

        public PxBuildErrorList Warnings
        {
            get
            {
                return _warnings;
            }
        }

        public PxBuildErrorList Logs
        {
            get
            {
                return _logs;
            }
        }

        #endregion

        public bool Compile(PxBuildFileManager cfg, IPxVerbose verb)
        {
            bool isSuccess = false;

            PxBuildErrorList errors, warnings;

            // vtb visual is dialog, so it can not return number of error
            int numberOfError = 0;

            CompilerEventArgs argv = new CompilerEventArgs();

            argv.Message = "--- Compile for VTB language ---\n";

            RaiseCompileStarting(argv);

            // Clearing here makes each call replace the previous run's results, so callers must
            // read Errors, Warnings and Logs before compiling again.
            this._errors.Clear();
            this._warnings.Clear();
            this._logs.Clear();

            // Declare new datacore & compiler object for every request
            // That help us can compile multiple file at the same time,
            // without sharing resource between threads
            VtbCompNet vcnet = null;

            try
            {
                vcnet = new VtbCompNet();

                argv.Message = "Start compiling modules...";
                RaiseCompileMessage(argv);

                // The same args object is reused for every event, so "Ok" is what the final
                // CompileTeminated handler sees unless a failure path below overwrites it with
                // "Failed".
                argv.Message = "Ok\n";

                // numberOfError starts at 0 and is passed by ref, but its value is not read
                // afterwards.
                isSuccess = vcnet.fnVtbcomp(cfg, verb, out errors, out warnings, ref numberOfError);

                if (!isSuccess)
                {
                    // Errors are copied only on failure; on success the error list stays empty and
                    // only warnings are kept.
                    _errors.AddRange(errors);
                    _warnings.AddRange(warnings);

                    argv.Message = "Failed\n";

                }
                else
                {
                    _warnings.AddRange(warnings);
                }
            }
            catch (Exception ex)
            {
                // catch unexpected compile error
                PxBuildError err = new PxBuildError(-1, ex.Message + "\n" + ex.StackTrace, "", "", -1);
                // The log entry carries the stack trace, while the entry added to the error list
                // below holds only the message.
                _logs.Add(err);

                argv.Message = "Failed\n";

                PxBuildError errr = new PxBuildError(-1, ex.Message, "", "", -1);
                _errors.Add(errr);

                // vcnet is still null if the VtbCompNet constructor itself threw, so streams are
                // reset only for an instance that exists.
                if (vcnet != null)
                {
                    vcnet.ResetStreams();
                }

                isSuccess = false;
            }

            if (!isSuccess)
            {
                RaiseCompileFailed(argv);
            }
            else
            {
                RaiseCompileTeminated(argv);
            }

            return isSuccess;
        }

        public event CompileStarting CompileStarting;
        /// <summary>
        /// Every Raise helper checks for a null delegate, so raising with no subscribers does
        /// nothing.
        /// </summary>
        private void RaiseCompileStarting(CompilerEventArgs e)
        {
            if (this.CompileStarting != null)
            {
                this.CompileStarting(this, e);
            }
        }

        public event CompileMessage CompileMessage;
        private void RaiseCompileMessage(CompilerEventArgs e)
        {
            if (this.CompileMessage != null)
            {
                this.CompileMessage(this, e);
            }
        }

        public event CompileTeminated CompileTeminated;
        private void RaiseCompileTeminated(CompilerEventArgs e)
        {
            if (this.CompileTeminated != null)
            {
                this.CompileTeminated(this, e);
            }
        }

        public event CompileFailed CompileFailed;
        private void RaiseCompileFailed(CompilerEventArgs e)
        {
            if (this.CompileFailed != null)
            {
                this.CompileFailed(this, e);
            }
        }

    }
}
