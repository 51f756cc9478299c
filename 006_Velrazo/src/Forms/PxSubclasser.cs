/*
 * Hooks a control's window procedure. Once Parent is set, the subclasser attaches to the control's
 * handle when it is created and detaches when it is destroyed. WndProc offers each message to
 * ManageWndProc and passes it on to the default procedure only when that returns false.
 */
using System;
using System.Windows.Forms;
using System.Security.Permissions;

namespace Velrazo.Forms
{
    [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
    public class PxSubclasser : NativeWindow
    {
        private Control _parent;
        public Control Parent
        {
            get
            {
                return _parent;
            }
            set
            {
                // Parent can be assigned only once, and later sets are ignored. If the control's
                // handle already exists, nothing attaches until the next HandleCreated.
                if (Parent == null)
                {
                    _parent = value;
                    _parent.HandleCreated += new EventHandler(OnHandleCreated);
                    _parent.HandleDestroyed += new EventHandler(OnHandleDestroyed);
                }
            }
        }
        internal void OnHandleCreated(object sender, EventArgs e)
        {
            this.AssignHandle(((Control)sender).Handle);
        }

        internal void OnHandleDestroyed(object sender, EventArgs e)
        {
            this.ReleaseHandle();
        }

        [PermissionSet(SecurityAction.Demand, Name = "FullTrust")]
        protected override void WndProc(ref Message m)
        {
            if (ManageWndProc(ref m))
            {
                return;
            }
            base.WndProc(ref m);
        }

        protected virtual bool ManageWndProc(ref Message m)
        {
            return false;
        }
    }
}
