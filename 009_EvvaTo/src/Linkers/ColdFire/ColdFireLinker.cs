/*
 * Links a ColdFire target in two stages: a scanner pass over the build file configuration, then a
 * build of the target file, with progress reported through link events. Link clears the error and
 * warning lists, then hands itself to the scanner as its verbose sink, so any AddError calls the
 * scanner makes land in Errors. One LinkEventArgs instance is reused for every event, and its
 * Message is overwritten before each raise. Exceptions are caught and stored in Logs and end in
 * LinkFailed.
 */
using System;
using EvvaTo;

namespace EvvaTo.Linkers.ColdFire
{
    /// <summary>
    /// Linker para ColdFire
    /// </summary>
    public class ColdFireLinker : IPxLinker, IPxLinkVerbose, IPxVerbose
    {
        #region Variables
        private IPxVerbose _verb = new PxBuildVerbose();
        #endregion

        #region Variables públicas
        public PxBuildErrorList _logs = new PxBuildErrorList();
        public PxBuildErrorList _errors = new PxBuildErrorList();
        public PxBuildErrorList _warnings = new PxBuildErrorList();
        #endregion

        /// <summary>
        /// These properties return the same list instances as the public fields.
        /// </summary>
        public PxBuildErrorList Logs { get { return _logs; } }
        public PxBuildErrorList Errors { get { return _errors; } }
        public PxBuildErrorList Warnings { get { return _warnings; } }

        /// <summary>
        /// Verbose text passed here is discarded; only errors and warnings are kept.
        /// </summary>
        public void SetMessage(string msg)
        {
        }

        /// <summary>
        /// An error recorded here during the scanner pass makes Link abort even when the scanner
        /// returns a non-negative result.
        /// </summary>
        public void AddError(int errNumber, string msg)
        {
            PxBuildError err = new PxBuildError(errNumber, msg, "", "", -1);
            this.Errors.Add(err);
        }

        /// <summary>
        /// Warnings are collected but never stop the link.
        /// </summary>
        public void AddWarning(int errNumber, string msg)
        {
            PxBuildError err = new PxBuildError(errNumber, msg, "", "", -1);
            this.Warnings.Add(err);
        }

        #region Constructor
        public ColdFireLinker()
        {
        }
        /// <summary>
        /// Linker
        /// </summary>
        public bool Link(PxBuildFileManager cfg, IPxVerbose verb)
        {
            // A null argument keeps the default sink.
            if (verb != null)
                _verb = verb;

            LinkEventArgs e = new LinkEventArgs();
            e.Message = "--- Link for target COLDFIRE ---\n";
            RaiseLinkStarting(e);
            
            // The lists are cleared after LinkStarting fires, so the error check below sees only
            // this run's errors.
            this.Errors.Clear();
            this.Warnings.Clear();
            bool success = true;

            try
            {
                NorvaVan32Net cod = new NorvaVan32Net();

                e.Message = "Start linking...";
                RaiseLinkMessage(e);
                //verbose
                cod.Verbose = this;
                
                // A negative return from the scanner means failure.
                if (cod.Scanner(cfg) < 0)
                {
                    e.Message = "Failed\n";
                    RaiseLinkFailed(e);
                    return false;
                }

                //error durante la compilacion, aborto el linker
                if (this.Errors.Count > 0)
                {
                    e.Message = "Failed\n";
                    RaiseLinkFailed(e);
                    return false;
                }
                e.Message = "Ok\n";
                RaiseLinkMessage(e);

                //construye el archivo destino
                Build b = new Build();
                e.Message = "Start build target file...";
                RaiseLinkMessage(e);
                // A false return from Compila fails the link before the target file is reported
                // Ok.
                if (!b.Compila(cfg))
                {
                    e.Message = "Failed\n";
                    RaiseLinkFailed(e);
                    return false;
                }
                // This "Ok\n" is not raised as a message; it travels in the LinkTeminated event
                // below.
                e.Message = "Ok\n";
            }
            catch (Exception ex)
            {
                // Logs gets the message plus the stack trace, while the event gets only
                // ex.Message.
                PxBuildError msg = new PxBuildError(-1, ex.Message + "\n" + ex.StackTrace, "", "", -1);
                this.Logs.Add(msg);
                e.Message = ex.Message;
                success = false;
            }
            // Every failure path in the try block returns early, so only a clean run or a caught
            // exception reaches this point.
            if (!success)
            {
                RaiseLinkFailed(e);
            }
            else
            {
                RaiseLinkTeminated(e);
            }
            return success;
        }
        #endregion

        public event LinkStarting LinkStarting;
        private void RaiseLinkStarting(LinkEventArgs e)
        {
            // The null check skips raising the event when nothing has subscribed.
            if (LinkStarting != null)
                LinkStarting(this, e);
        }

        public event LinkMessage LinkMessage;
        private void RaiseLinkMessage(LinkEventArgs e)
        {
            if (LinkMessage != null)
                LinkMessage(this, e);
        }

        public event LinkTeminated LinkTeminated;
        private void RaiseLinkTeminated(LinkEventArgs e)
        {
            if (LinkTeminated != null)
                LinkTeminated(this, e);
        }

        public event LinkFailed LinkFailed;
        private void RaiseLinkFailed(LinkEventArgs e)
        {
            if (LinkFailed != null)
                LinkFailed(this, e);
        }
    }
}
