/*
 * Runs OnBeforeRun, OnRun and OnAfterRun once, in that order, on a new thread, passing
 * ThreadParameter as their argument. Start clears the stop request and starts the thread. Stop
 * sets the request, then waits up to StopTimeout milliseconds for the thread to end before
 * aborting it, so OnRun overrides see the request only through RunningEnabled. Lock and Unlock
 * form a separate try-lock flag not tied to the thread. Dispose calls OnDispose before Stop, so
 * OnDispose may run while the thread is still working.
 */
using Velrazo.Core.Services.Log;

using System;
using System.Threading;

namespace Velrazo.Core.Threading
{
    public class PxWorkerThread : IDisposable
    {
        protected Thread _thread;
        protected bool _lock = false;
        private object _threadParameter = null;
        private readonly object _lockSync = new object();
        protected bool _stop = false;
        /// <summary>
        /// Milliseconds; Stop turns it into ticks at 10,000 per millisecond, so 1000 gives a
        /// 10,000,000-tick wait.
        /// </summary>
        private long _stopTimeout = 1000;

        #region Constructor

        public PxWorkerThread()
        {
           
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            OnDispose();
            Stop();
        }

        #endregion

        #region Properties

        public long StopTimeout
        {
            get
            {
                return _stopTimeout;
            }

            set
            {
                _stopTimeout = value;
            }
        }
        
        public object ThreadParameter
        {
            get
            {
                return _threadParameter;
            }

            set
            {
                _threadParameter = value;
            }
        }

        protected virtual bool RunningEnabled
        {
            get
            {
                return !_stop;
            }
        }

        #endregion

        #region Static functions

        public static void Sleep(int ms)
        {
            System.Threading.Thread.Sleep(ms);
        }

        public static void Sleep(TimeSpan ts)
        {
            System.Threading.Thread.Sleep(ts);
        }

        #endregion

        #region Functions

        public void Start()
        {
            _stop = false;
            _thread = new Thread(new ParameterizedThreadStart(Run));

            // The parameter is read once here, so later changes to ThreadParameter do not reach
            // the running thread.
            _thread.Start(ThreadParameter);

            PxLogService.Info(string.Format("Avvio task {0}", this.ToString()));
        }

        public void Stop()
        {
            if (_thread != null)
            {
                // A thread that has already ended gets no stop request, and the loop below exits
                // on its first check.
                if (_thread.IsAlive)
                {
                    _stop = true;
                }

                long timeout = DateTime.Now.Ticks + (StopTimeout * (long)10000);

                // Spins without sleeping until the thread ends or the deadline passes.
                do
                {
                    if (DateTime.Now.Ticks > timeout)
                    {
                        _thread.Abort();
                        break;
                    }

                } while (_thread.IsAlive == true);
                
                // Clearing the reference makes a later Stop or Dispose skip the wait; the closing
                // Info message is logged either way.
                _thread = null;
            }

            PxLogService.Info(string.Format("Chiusura task {0}", this.ToString()));
        }

        /// <summary>
        /// Takes the flag at once if it is free. Otherwise it sleeps ms once and tries again,
        /// returning false if the flag is still held. E.g. Lock(50) while another holder unlocks
        /// after 20 ms returns true after 50 ms. The holder itself gets false on a second call.
        /// </summary>
        public bool Lock(int ms)
        {
            lock (_lockSync)
            {
                if (_lock == false)
                {
                    _lock = true;
                    return true;
                }
            }

            Sleep(ms);

            lock (_lockSync)
            {
                if (_lock == true)
                {
                    return false;
                }

                _lock = true;
                return true;
            }
        }

        /// <summary>
        /// Clears the flag whoever calls it, whether or not that caller took the lock.
        /// </summary>
        public void Unlock()
        {
            lock (_lockSync)
            {
                _lock = false;
            }
        }

        #endregion

        #region Protected

        protected virtual void OnBeforeRun(object obj)
        {
        }

        protected virtual void OnRun(object obj)
        {

        }

        protected virtual void OnAfterRun(object obj)
        {
        }


        #endregion

        #region Private

        protected virtual void OnDispose()
        {
        }

        /// <summary>
        /// Nothing here catches exceptions, so one thrown in OnBeforeRun or OnRun skips the later
        /// steps.
        /// </summary>
        private void Run(object state)
        {
            OnBeforeRun(state);
            OnRun(state);
            OnAfterRun(state);
        }
            
        #endregion
    }
}
