/*
 * Button that raises RepeatData repeatedly while held down. The timer starts on mouse down, fires
 * first after WaitRepeatTime milliseconds and then every RepeatTime milliseconds. It stops on
 * mouse up, when the interval is reset for the next press. With the defaults of 200 and 100,
 * holding for 500 ms gives ticks at about 200, 300, 400 and 500 ms.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

namespace Velrazo.Forms
{
    public class PxRepeaterButton : Button
    {
        private bool _enableRepetition;
        private Timer _timer = new Timer();
        private int _waitRepeatTime = 200;
        private int _repeatTime = 100;

        public PxRepeaterButton()
            : base()
        {
            _timer.Enabled = false;
            // Interval is taken from WaitRepeatTime only here and on mouse up, so a new
            // WaitRepeatTime applies from the next press after a release.
            _timer.Interval = this.WaitRepeatTime;
            _timer.Tick += new EventHandler(this.Timer_Tick);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            _timer.Enabled = true;
        }


        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            this._timer.Enabled = false;
            _timer.Interval = this.WaitRepeatTime;
        }

        [CategoryAttribute("Ripetizione")]
        public bool EnableRepetition
        {
            get
            {
                return _enableRepetition;
            }
            set
            {
                _enableRepetition = value;
            }
        }

        [CategoryAttribute("Ripetizione")]
        public int WaitRepeatTime
        {
            get
            {
                return _waitRepeatTime;
            }
            set
            {
                _waitRepeatTime = value;
            }
        }

        [CategoryAttribute("Ripetizione")]
        public int RepeatTime
        {
            get
            {
                return _repeatTime;
            }
            set
            {
                _repeatTime = value;
            }
        }

        /// <summary>
        /// Disabling the timer before raising and re-enabling it after setting RepeatTime restarts
        /// the countdown after the handler returns.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            _timer.Enabled = false;
            this.RaiseRepeatData();
            _timer.Interval = this.RepeatTime;
            _timer.Enabled = true;
        }
        public event RepeatData RepeatData;
        private void RaiseRepeatData()
        {
            if (this.RepeatData != null)
                this.RepeatData(this, EventArgs.Empty);
        }
    }
}
