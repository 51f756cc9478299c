using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Velrazo.TreeListView.Editors
{
    /// <summary>
    /// Control editor base class. Defines the base methods of all TreeListView CTRL editor
    /// 
    /// All PxTreeListView editors must inherit from this class and it are based on a Control class
    /// </summary>
    public class PxTreeListViewCtrlEditorBase : IPxTreeListViewSubitemEditor
    {
        /// <summary>
        /// the protected Control instance
        /// </summary>
        protected Control _ctrl = null;
        /// <summary>
        /// Indicates a editing state flag
        /// </summary>
        protected Boolean _isEditing = false;
        /// <summary>
        /// Subitem used in editing operation
        /// </summary>
        protected PxTreeListViewSubitem _currSubitem;

        /// <summary>
        /// Default constructor
        /// </summary>
        public PxTreeListViewCtrlEditorBase()
        {
            // Init is virtual and runs during construction, before any derived constructor body.
            Init();
        }
        /// <summary>
        /// Initializes the editor - tipically should create the control and the needed
        /// handlers for some events
        /// </summary>
        protected virtual void Init()
        {
            TextBox tb = new TextBox();
            // Multiline lets the text box take the full sub item height that StartEdit sets.
            // Return is handled in PreviewKeyDown.
            tb.Multiline = true;
            _ctrl = tb;
            _ctrl.LostFocus += new EventHandler(ctrl_LostFocus);
            _ctrl.PreviewKeyDown += new PreviewKeyDownEventHandler(ctrl_PreviewKeyDown);
        }
        /// <summary>
        /// Base event handler for control previewkeydown event
        /// </summary>
        /// <param name="sender">The object thats calls this event handler</param>
        /// <param name="e">The event argument</param>
        protected virtual void ctrl_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                StopEdit(true);
                return;
            }

            // Escape ends the edit without writing the text back.
            if (e.KeyCode == Keys.Escape)
            {
                StopEdit(false);
                return;
            }
        }
        /// <summary>
        /// Base event handler for control losefocus event
        /// </summary>
        /// <param name="sender">The object thats calls this event handler</param>
        /// <param name="e">The event argument</param>
        protected virtual void ctrl_LostFocus(object sender, EventArgs e)
        {
            // Leaving the control keeps the edit; once StopEdit has begun (hiding the control moves
            // the focus) the edit is already ending.
            if (_isEditing)
                StopEdit(true);
        }
        /// <summary>
        /// True if the control is on editing state
        /// </summary>
        public Boolean IsEditing
        {
            get
            {
                return _isEditing;
            }
        }
        /// <summary>
        /// The subitem uese in editing state - Held only while the editor is active.
        /// </summary>
        public PxTreeListViewSubitem CurrSubitem
        {
            get
            {
                return _currSubitem;
            }
            set
            {
                _currSubitem = value;
            }
        }
        /// <summary>
        /// Gets or sets the IPxTreeListViewSubitemEditorProvider for this editor
        /// </summary>
        public IPxTreeListViewSubitemEditorProvider Provider
        {
            set;
            get;
        }
        /// <summary>
        /// Start the editing operation for the subitem - override to make your own
        /// </summary>
        /// <param name="si">The subitem</param>
        public virtual void StartEdit(PxTreeListViewSubitem si)
        {
            // A null sub item leaves the editor idle.
            if (si == null)
                return;

            // The control is created again if it has been cleared.
            if (_ctrl == null)
                Init();
            CurrSubitem = si;

            // Update after setting CurrSubitem property so
            // UpdateData can use some properties of actual
            // editing subitem.
            UpdateData();

            // Set Text after updating because sub-item text= can
            // be numbers or values to be used by the combobox.
            // UpdateData(); must load the combobox items list.
            SetControlValue(si.Text);

            // The item must belong to a view, or this throws NullReferenceException. The rectangle
            // is in view client coordinates because the control is added to the view.
            Rectangle rc = si.Item.View.GetSubitemRect(si);

            // Sets the control location and size
            // The sub ctrl is owned by treeview control.
            _ctrl.Location = rc.Location;
            _ctrl.Size = rc.Size;

            // The same control is added on every edit and removed again in StopEdit.
            si.Item.View.Controls.Add(_ctrl);
            _ctrl.Show();
            // Focus is given after Show, because a hidden control cannot take focus. From here on,
            // losing focus keeps the edit.
            _ctrl.Focus();

            // flag for see & set focus to the co-control
            si.Item.View.CurrEditor = this;

            // Set last, so IsEditing is true only once the control is placed and focused.
            _isEditing = true;
        }
        /// <summary>
        /// Stops editing operation
        /// </summary>
        /// <param name="update">True if the subitem must be updated</param>
        public virtual void StopEdit(Boolean update)
        {
            // The control is hidden first, even with no current sub item, so a repeated call only
            // hides it. The edit ends before, so the LostFocus that hiding raises does not end it
            // again and keep the text.
            _isEditing = false;
            _ctrl.Hide();

            // Everything after this reaches the view through _currSubitem.
            if (_currSubitem == null)
                return;

            if (update)
            {
                // The event is raised, and the value written back, only when the control text
                // differs from the sub item text.
                if (_currSubitem.Text != _ctrl.Text)
                {
                    // The item index is searched in the view's Items and the sub item index in the
                    // item's SubItems. Either one can be -1.
                    Int32 idx = _currSubitem.Item.View.Items.FindIndex(_currSubitem.Item);
                    Int32 idy = _currSubitem.Item.SubItems.FindIndex(_currSubitem);

                    PxTreeListViewEventArgs e = new PxTreeListViewEventArgs(idx, idy);

                    // The old text is captured before GetControlValue overwrites the sub item.
                    e.OldText = CurrSubitem.Text;
                    e.NewText = _ctrl.Text;
                    e.Tag = GetControlTag(_currSubitem);

                    // The sub item is updated before the event, so handlers see the new value in
                    // the sub item and the previous one in OldText.
                    GetControlValue(_currSubitem);

                    _currSubitem.Item.View.RaiseSubItemEndEdit(e);
                }
            }
            // The view is cleaned up before _currSubitem is cleared, because these lines reach the
            // view through it.
            _currSubitem.Item.View.Controls.Remove(_ctrl);
            _currSubitem.Item.View.CurrEditor = null;
            _currSubitem.Item.View.Focus();
            _currSubitem = null;
        }
        /// <summary>
        /// Updates the editor data based on subitem properties like combo box items lists and others
        /// </summary>
        public virtual void UpdateData()
        {
        }
        /// <summary>
        /// Updates the subitem text with control
        /// </summary>
        /// <param name="si">The subitem</param>
        protected virtual void GetControlValue(PxTreeListViewSubitem si)
        {
            if (si == null)
                return;
            // By default the control text is copied into the sub item as it is.
            si.Text = _ctrl.Text;
        }
        /// <summary>
        /// Gets the control tag
        /// </summary>
        /// <param name="si">The subitem</param>
        protected virtual Object GetControlTag(PxTreeListViewSubitem si)
        {
            // No tag by default, so the end-edit event's Tag is null.
            return null;
        }

        /// <summary>
        /// Sets the cotrol value with Text
        /// </summary>
        /// <param name="s">The text</param>
        protected virtual void SetControlValue(String s)
        {
            // Called after UpdateData, so controls that need a loaded list can find the value in
            // it.
            _ctrl.Text = s;
        }
    }
}
