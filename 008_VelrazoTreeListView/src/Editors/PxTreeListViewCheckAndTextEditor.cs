using System;
using System.Windows.Forms;

namespace Velrazo.TreeListView.Editors
{
    /// <summary>
    /// Defines a inplace editor which is a 
    /// checkbox and inplace multiline textbox
    /// </summary>
    public class PxTreeListViewCheckAndTextEditor : PxTreeListViewCtrlEditorBase
    {
        #region Local members
        /// <summary>
        /// A reference to the edit control PxTreelistViewCheckAndTextControl instance
        /// </summary>
        private PxTreeListViewCheckAndTextControl _ct;
        #endregion
        #region Constructor and destructor
        /// <summary>
        /// Default constructor
        /// </summary>
        public PxTreeListViewCheckAndTextEditor()
        {
        }
        #endregion
        #region PxTreeListViewCtrlEditor methods
        /// <summary>
        /// Initializes the inplace edit with a PxTreeListViewCheckAndTextControl instance
        /// </summary>
        protected override void Init()
        {
            // Init runs from the base constructor, before this class's constructor body, so it
            // must not rely on state set there.
            _ct = new PxTreeListViewCheckAndTextControl();
            _ctrl = _ct;
            // PreviewKeyDown is attached once, through the typed reference, so Return and Escape
            // from the text box reach the base handler. LostFocus is not attached here, unlike in
            // the base Init.
            _ct.PreviewKeyDown += new PreviewKeyDownEventHandler(ctrl_PreviewKeyDown);
        }
        /// <summary>
        /// Starts the inplace edit
        /// </summary>
        /// <param name="si">The subitem to be used on edition</param>
        public override void StartEdit(PxTreeListViewSubitem si)
        {
            base.StartEdit(si);
            // These handlers are added for each edit and removed in StopEdit, so they do not pile
            // up over repeated edits.
            _ct.KeyPress += new KeyPressEventHandler(ct_KeyPress);
            _ct.CheckedChanged += new EventHandler(ct_CheckedChanged);
        }
        /// <summary>
        /// Stops the inplace edit
        /// </summary>
        /// <param name="update">If true update the subitem with new value</param>
        public override void StopEdit(Boolean update)
        {
            base.StopEdit(update);
            _ct.KeyPress -= new KeyPressEventHandler(ct_KeyPress);
            _ct.CheckedChanged -= new EventHandler(ct_CheckedChanged);
        }
        #endregion
        #region Event control handlers
        /// <summary>
        /// Event handler for the checkbox column changed event
        /// </summary>
        /// <param name="sender">The calling object</param>
        /// <param name="e">The argument</param>
        private void ct_CheckedChanged(object sender, EventArgs e)
        {
            // Toggling the checkbox ends the edit at once and keeps the changes.
            StopEdit(true);
        }
        /// <summary>
        /// Event handler for textbox KeyPress event
        /// </summary>
        /// <param name="sender">The calling object</param>
        /// <param name="e">The argument</param>
        private void ct_KeyPress(object sender, KeyPressEventArgs e)
        {
            // CheckChar returning true drops the character. The default accepts everything.
            e.Handled = CheckChar(e.KeyChar);
        }

        #endregion
        /// <summary>
        /// False if char has accpeted
        /// </summary>
        /// <param name="ch">The character</param>
        /// <returns>True if the chracter is not accepted.</returns>
        protected virtual Boolean CheckChar(Char ch)
        {
            return false;
        }
    }
}
