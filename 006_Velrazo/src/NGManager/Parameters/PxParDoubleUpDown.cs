/*
 * A double up-down control that writes each changed value straight to a parameter held by a
 * PxParametersManager. The value-changed event triggers SendValue, which needs a manager, a
 * non-negative ParIndex and a parameter found at that index, and sends nothing if any of these is
 * missing. After writing, it reads the value back from the manager into the parameter and raises
 * ValueSended. That event is suppressed when SendEvent is false.
 */
using System;
using System.Windows.Forms;
using Velrazo.Core.NGManagers;
using Velrazo.NGManager.OperatorPanel;
using Velrazo.Forms;

namespace Velrazo.NGManager.Parameters
{
    public class PxParDoubleUpDown : Velrazo.Forms.PxDoubleUpDown
    {
        protected PxParametersManager _parManager;
        /// <summary>
        /// -1 means unbound; SendValue does nothing until a non-negative index is set.
        /// </summary>
        protected int _parIndex = -1;
        //Constructor
        public PxParDoubleUpDown()
        {
            // Every value change, from the user or from code, ends up in SendValue.
            PxValueChanged += new Forms.PxValueChanged(This_PxValueChanged);
        }
        //Properties
        public PxParametersManager ParManager
        {
            get
            {
                return _parManager;
            }
            set
            {
                _parManager = value;
            }
        }
        public int ParIndex
        {
            get
            {
                return _parIndex;
            }
            set
            {
                _parIndex = value;
            }
        }
        //Handlers
        protected void This_PxValueChanged(object sender, EventArgs e)
        {
            SendValue();
        }
        //Additional methods
        public virtual void SendValue()
        {
            if (ParManager == null)
            {
                return;
            }
            if (ParIndex < 0)
            {
                return;
            }
            PxParameterData par = ParManager.Parameters.GetParameterData(ParIndex);
            if (par == null)
            {
                return;
            }
            ParManager.WriteParValue(par, Value);
            // The parameter keeps the value read back from the manager, not the one that was sent.
            par.Value = ParManager.ReadParValue(par);
            RaiseValueSended(EventArgs.Empty);
        }
        //Events
        public event ValueSended ValueSended;
        protected void RaiseValueSended(EventArgs e)
        {
            // SendEvent only gates the notification; by this point the write has already happened.
            if (!SendEvent)
            {
                return;
            }

            if (this.ValueSended != null)
            {
                ValueSended(this, e);
            }
        }
    }
}
