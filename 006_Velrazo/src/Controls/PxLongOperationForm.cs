/*
 * Runs an ILongOperationProvider's states one after another on a BackgroundWorker while this small
 * topmost dialog shows a progress bar and a message. Start shows the form and launches
 * worker_DoWork. That method resets the provider, reports -1 so the bar range gets set, and then
 * calls ExecuteNextState in a loop. The loop ends when a state fails, the last state runs, or Stop
 * sets _stop. On completion the provider receives the result and the form closes.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;

namespace Velrazo.Controls
{
    /// <summary>
    /// Form to execute a long operation in a background thread
    /// </summary>
    public partial class PxLongOperationForm : Form
    {
        public delegate void MessageDelegate(string str);

        protected ILongOperationProvider _provider;
        /// <summary>
        /// Created once by Start and never set back to null, so a second Start on the same form
        /// returns at once.
        /// </summary>
        private BackgroundWorker _worker;
        /// <summary>
        /// Written by Stop and by the worker loop, and read by the loop before each state, so a
        /// state that is already running finishes first.
        /// </summary>
        private bool _stop;
 
        public PxLongOperationForm()
        {
            InitializeComponent();
        }



        public bool ShowCancelButton
        {
            get { return btnCancel.Visible; }
            set { btnCancel.Visible = value; }


        }


        public string Message
        {
            get { return lbMessage.Text; }
            set 
            {
                UpdateMessage(value);
            }
        }

        /// <summary>
        /// Can be called from any thread: off the label's thread it runs itself again through
        /// Invoke, which waits until the text is set.
        /// </summary>
        public void UpdateMessage(string msg)
        {
            if (lbMessage.InvokeRequired)
            {
                MessageDelegate md = new MessageDelegate(UpdateMessage);
                lbMessage.Invoke(md, new object[] { msg });
            }
            else
            {
                lbMessage.Text = msg;                
            }
        }

        public ProgressBarStyle ProgressStyle
        {
            get { return pbState.Style; }
            set { pbState.Style = value; }
        }

        public ILongOperationProvider Provider  
        {
            get { return _provider; }
            set { _provider = value; } 
        }



        private void btnCancel_Click(object sender, EventArgs e)
        {
            Stop();
        }

        public virtual void Start()
        {
            if (_worker != null) return;
            _worker = new BackgroundWorker();
            _worker.WorkerReportsProgress = true;
            _worker.WorkerSupportsCancellation = true;
            _worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            _worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
            _worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            _stop = false;
            Show();
            _worker.RunWorkerAsync();
        }

        /// <summary>
        /// The worker loop tests _stop, not CancellationPending, so setting _stop is what ends it.
        /// </summary>
        public virtual void Stop()
        {
            if (_worker == null) return;
            _worker.CancelAsync();
            _stop = true;
        }

         protected virtual void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (Provider != null)
            {
                Provider.WorkCompleted(e);
            }
            Close();
        }

         protected virtual void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
         {
             // A negative value is the setup report sent once after ResetState: it sets the bar
             // range to 0..StatesNum and skips the message update.
             if (e.ProgressPercentage < 0)
             {
                 if (Provider != null)
                 {
                     pbState.Maximum = Provider.StatesNum;
                     pbState.Minimum = 0;
                     pbState.Value = 0;
                 }          
                 return;
             }
             if (e.ProgressPercentage <= pbState.Maximum)
             {
                 pbState.Value = e.ProgressPercentage;
             }
             if (Provider != null)
             {
                 Message = Provider.NextMessage;
             }
         }

         protected virtual void worker_DoWork(object sender, DoWorkEventArgs e)
         {
            // With no provider the worker returns at once, and worker_RunWorkerCompleted still
            // closes the form.
            if (_provider == null) { return;}
            Provider.ResetState(this);
            _worker.ReportProgress(-1);
            int state = 0;
            while (!_stop)
            {
                // A true result means the state succeeded; a failed state, or the last of
                // StatesNum, ends the loop.
                if (Provider.ExecuteNextState(this) && ++state < Provider.StatesNum)
                {
                    // The report is the bar's value plus one. With StatesNum 3 the bar shows 1 and
                    // then 2, and the third successful state ends the loop without a report.
                    _worker.ReportProgress(pbState.Value + 1);
                    Thread.Sleep(10);
                }
                else
                {
                    _stop = true;
                }
            }
         }
    }
}
