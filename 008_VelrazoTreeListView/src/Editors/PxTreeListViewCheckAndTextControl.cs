using System;
using System.Windows.Forms;

namespace Velrazo.TreeListView.Editors
{
    /// <summary>
    /// Defines a inplace editor which is a checkbox and a inplace multiline textbox
    /// </summary>
    public partial class PxTreeListViewCheckAndTextControl : UserControl
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public PxTreeListViewCheckAndTextControl()
        {
            // The designer places the checkbox on the left and a multiline text box that fills the
            // rest.
            InitializeComponent();
        }
        /// <summary>
        /// Gets or sets the inplace edit text
        /// </summary>
        public override String Text
        {
            // Overrides Control.Text, so the editor base, which reads and writes _ctrl.Text, reaches
            // the text box.
            get
            {
                return tbValue.Text;
            }
            set
            {
                tbValue.Text = value;
            }
        }
        /// <summary>
        /// Gets or sets the checkbox checked property
        /// </summary>
        public Boolean Checked
        {
            get
            {
                return cbEnable.Checked;
            }
            set
            {
                cbEnable.Checked = value;
            }
        }
        /// <summary>
        /// Event handler for checkbox checked changed event
        /// This event is raise when the current value changes
        /// </summary>
        /// <param name="sender">The caller object</param>
        /// <param name="e">The evetn argument</param>
        private void cbEnable_CheckedChanged(object sender, EventArgs e)
        {
            // Forwards the checkbox change with the same arguments, with this control as the
            // sender.
            RaiseCheckedChanged(e);
        }
        /// <summary>
        /// The event handler for inplace textbox on keypress event
        /// This evnet is raised when some character needs to be evaluated
        /// </summary>
        /// <param name="sender">The calling object</param>
        /// <param name="e">The event argument</param>
        private void tbValue_KeyPress(object sender, KeyPressEventArgs e)
        {
            // The text box's own argument object is passed on. A listener that sets Handled
            // therefore filters the character in the text box itself.
            RaiseKeyPress(e);
        }

        /// <summary>
        /// The event handler for inplace textbox PreviewKeyDown event
        /// This event is used to trap special characters key downs of the textbox.
        /// </summary>
        /// <param name="sender">The calling object</param>
        /// <param name="e">The event argument</param>
        private void tbValue_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // KeyPress, PreviewKeyDown and CheckedChanged are declared with new. Subscribing
            // through a Control reference attaches to the base events, which these forwarders
            // never raise.
            RaisePreviewKeyDown(e);
        }

        /// <summary>
        /// Defines Checked changed delegate
        /// </summary>
        public new event EventHandler CheckedChanged;
        /// <summary>
        /// Raises the CheckChanged event
        /// </summary>
        /// <param name="e">The event arguments</param>
        protected new void RaiseCheckedChanged(EventArgs e)
        {
            // With no listener, the change is dropped.
            if (CheckedChanged != null)
                CheckedChanged(this, e);
        }
        /// <summary>
        /// Define KeyPress event delegate
        /// </summary>
        public new event KeyPressEventHandler KeyPress;
        /// <summary>
        /// Raises the KeyPress event
        /// </summary>
        /// <param name="e">The event argument</param>
        protected new void RaiseKeyPress(KeyPressEventArgs e)
        {
            if (KeyPress != null)
                KeyPress(this, e);
        }
        /// <summary>
        /// Defines the PreviewKeyDown event delegate
        /// </summary>
        public new event PreviewKeyDownEventHandler PreviewKeyDown;
        /// <summary>
        /// Raises the PreviewKeyDown event
        /// </summary>
        /// <param name="e">The event argument</param>
        protected new void RaisePreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            if (PreviewKeyDown != null)
                PreviewKeyDown(this, e);
        }

    }
}
