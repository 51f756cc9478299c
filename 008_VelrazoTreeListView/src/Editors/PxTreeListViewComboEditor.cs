using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Velrazo.TreeListView.Editors
{
    /// <summary>
    /// Defines a Combobox inplace editor.
    /// </summary>
    public class PxTreeListViewComboEditor : PxTreeListViewCtrlEditorBase
    {
        /// <summary>
        /// A reference to the ComboBox - protected
        /// </summary>
        protected ComboBox _cb;

        /// <summary>
        /// Default constructor
        /// </summary>
        public PxTreeListViewComboEditor()
        {
        }
        /// <summary>
        /// Creates the combo box
        /// </summary>
        protected override void Init()
        {
            _cb = new ComboBox();
            // DropDownList lets the user pick only listed items, not type free text.
            _cb.DropDownStyle = ComboBoxStyle.DropDownList;
            _ctrl = _cb;
            _ctrl.LostFocus += new EventHandler(ctrl_LostFocus);
            _ctrl.PreviewKeyDown += new PreviewKeyDownEventHandler(ctrl_PreviewKeyDown);
        }

        /// <summary>
        /// Starts an editor
        /// </summary>
        /// <param name="si">The subitem</param>
        public override void StartEdit(PxTreeListViewSubitem si)
        {
            // The base fills the items and sets the initial value before this handler is attached.
            // Setting the starting selection therefore does not end the edit.
            base.StartEdit(si);
            _cb.SelectedIndexChanged += new EventHandler(cb_SelectedIndexChanged);
        }

        /// <summary>
        /// Stops an editor
        /// </summary>
        /// <param name="update">True if update after editing</param>
        public override void StopEdit(Boolean update)
        {
            base.StopEdit(update);
            // Removed after the base StopEdit, so the next StartEdit does not add the handler
            // twice.
            _cb.SelectedIndexChanged -= new EventHandler(cb_SelectedIndexChanged);
        }

        /// <summary>
        /// Override to get items selected index.
        /// </summary>
        /// <param name="si">The subitem</param>
        protected override Object GetControlTag(PxTreeListViewSubitem si)
        {
            // The selected object becomes the Tag of the end-edit event.
            return _cb.SelectedItem;
        }
        /// <summary>
        /// override to updates the data based on subitem Text
        /// </summary>
        public override void UpdateData()
        {
            // With no provider the item list is left as it is. Otherwise it is rebuilt for every
            // edit, and a null result leaves it empty.
            if (Provider != null)
            {
                // can either ba a Form editor or a IPxTreeListViewSubitemEditorProvider
                Object[] vals = Provider.GetData(this, CurrSubitem);

                _cb.Items.Clear();
                if (vals != null)
                    _cb.Items.AddRange(vals);
            }
        }
        /// <summary>
        /// Event handler for combo selected index changed
        /// </summary>
        /// <param name="sender">The calling object</param>
        /// <param name="e">The event argument</param>
        private void cb_SelectedIndexChanged(object sender, EventArgs e)
        {
            StopEdit(true);
        }
    }
}
