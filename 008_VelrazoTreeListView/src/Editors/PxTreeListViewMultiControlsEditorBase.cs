using System;
using System.Windows.Forms;
using System.Drawing;

namespace Velrazo.TreeListView.Editors
{
    /// <summary>
    /// Multiple Control In place editor base class
    /// This class inherits from ToolStrip control to draw a better border for
    /// the editing controls.
    /// </summary>
    public class PxTreeListViewMultiControlsEditorBase : ToolStrip
    {
        /// <summary>
        /// The private toolStripControlHost instance
        /// </summary>
        private ToolStripControlHost _host = null;
        /// <summary>
        /// The private main control
        /// </summary>
        private Control _ctrl = null;
        /// <summary>
        /// Default constructor
        /// </summary>
        public PxTreeListViewMultiControlsEditorBase()
        {
        }
        /// <summary>
        /// Onstructs the instance with a control
        /// </summary>
        /// <param name="ctrl">The inplace edit control</param>
        public PxTreeListViewMultiControlsEditorBase(Control ctrl) 
        {
            // SetControl is virtual and is called during construction, so an override runs before
            // the derived constructor body.
            SetControl(ctrl);

        }
        /// <summary>
        /// Set a control for this ToolStrip
        /// </summary>
        /// <param name="ctrl">The control to be used for editing</param>
        public virtual Boolean SetControl(Control ctrl)
        {
            // The system renderer is used so the strip draws a plain border around the control.
            RenderMode = ToolStripRenderMode.System;

            // Any previous host is dropped, so the strip only ever holds one control.
            this.Items.Clear();
            _host = null;
            _ctrl = ctrl;
            _host = CreateItem(ctrl);
            // CreateItem turns any exception into null, including one from a null control, and
            // null becomes an ApplicationException here.
            if (_host == null)
                throw new ApplicationException("Error on create control host");
            // The size is set before the host is added. CalcSize needs both _host and _ctrl to be
            // assigned already.
            CalcSize();
            base.Items.Add(_host);
            
            return true;
        }
        /// <summary>
        /// Creates the item for the control - override this method to create your custom ToolStripControlHost. 
        /// </summary>
        /// <param name="ctrl">The editing control to be used</param>
        /// <returns>A ToolStripControlHost instance</returns>
        protected virtual ToolStripControlHost CreateItem(Control ctrl)
        {
            ToolStripControlHost it = null;

            // can't allow any exceptions
            try
            {
                // Fill docking, with AutoSize off on the host, keeps the control at the size that
                // CalcSize and OnResize set.
                ctrl.Dock = DockStyle.Fill;
                ctrl.Visible = true;
                it = new ToolStripControlHost(ctrl);
                it.Margin = new Padding(1, 1, 1, 1);
                it.Padding = Padding.Empty;
                it.AutoSize = false;
                it.AutoToolTip = false;
                it.Dock = DockStyle.Fill;
            }
            catch (Exception)
            {
                it = null;
            }

            return it;
        }

        /// <summary>
        /// Call it to adjust the control bounds
        /// Virtual because can be owerriden.
        /// </summary>
        protected virtual void CalcSize()
        {
            _host.Size = _ctrl.Size;
            // The strip is 2 pixels larger each way to match the 1 pixel host margin on every
            // side. A 150x20 control gives a 152x22 strip.
            this.Size = new Size(_ctrl.Size.Width + 2, _ctrl.Size.Height + 2);
        }
        /// <summary>
        /// Must be here to resize control.
        /// </summary>
        /// <param name="e">The argument</param>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // A resize can happen before SetControl has run, so both references are checked.
            if (_ctrl == null || _host == null)
                return;
            // This is the reverse of CalcSize: a 152x22 strip gives a 150x20 control.
            _ctrl.Size = new Size(this.Size.Width - 2, this.Size.Height - 2);
            _host.Size = _ctrl.Size;
        }    
    }
}
