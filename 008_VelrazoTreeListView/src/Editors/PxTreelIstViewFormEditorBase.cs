using System;
using System.Windows.Forms;

namespace Velrazo.TreeListView.Editors
{
    /// <summary>
    /// Defines a generic form editor base class
    /// </summary>
    public class PxTreelIstViewFormEditorBase : PxTreeListViewCtrlEditorBase 
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public PxTreelIstViewFormEditorBase()
        {
        }
        /// <summary>
        /// Override to create your own control
        /// </summary>
        protected override void Init()
        {
        }
        /// <summary>
        /// Override to update the control data if necessary
        /// </summary>
        public override void UpdateData()
        {
        }

        /// <summary>
        /// Starts the editing operation
        /// </summary>
        /// <param name="si">The subitem to be used on loading and updating</param>
        public override void StartEdit(PxTreeListViewSubitem si)
        {
            // A null sub item leaves the editor untouched.
            if (si == null)
                return;

            // Init is empty here, so _ctrl stays null, and Init runs again on each edit, unless a
            // subclass creates a control.
            if (_ctrl == null)
                Init();

            // No control is shown. UpdateData runs and StopEdit follows in the same call. Because
            // StopEdit is empty here, CurrSubitem stays set and IsEditing stays false.
            CurrSubitem = si;
            UpdateData();

            StopEdit(true);
        }
        /// <summary>
        /// Stops the editing
        /// </summary>
        /// <param name="update">True if the subitem needs to be updated when closing the editor</param>
        public override void StopEdit(Boolean update)
        {

        }
    }
}
