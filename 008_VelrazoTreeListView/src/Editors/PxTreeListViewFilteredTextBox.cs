using System;
using System.Linq;
using System.Windows.Forms;

namespace Velrazo.TreeListView.Editors
{
    /// <summary>
    /// Defines a editor which accpets only certain characters
    /// </summary>
    public class PxTreeListViewFilteredTextBox : PxTreeListViewCtrlEditorBase
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public PxTreeListViewFilteredTextBox()
            : this(String.Empty)
        {
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ac">Accepted characters. If this parameter is empty, no filter was acitvated</param>
        public PxTreeListViewFilteredTextBox(String ac)
        {
            // Null or empty means any character passes the filter.
            AllowCharacters = ac;
        }
        /// <summary>
        /// Gets or sets the allowed characters filter
        /// </summary>
        /// <remarks>
        /// This is not case sensitive.
        /// </remarks>
        public String AllowCharacters
        {
            get;
            set;
        }
        /// <summary>
        /// Initiazes inplace control
        /// </summary>
        protected override void Init()
        {
            // The base Init builds the text box and its LostFocus and PreviewKeyDown handlers;
            // this adds the filter. Init runs before this constructor sets AllowCharacters, which
            // is fine because the handler reads it only when a key arrives.
            base.Init();

            _ctrl.KeyPress += new KeyPressEventHandler(_ctrl_KeyPress);
        }
        /// <summary>
        /// Event hander for control keyPress event
        /// </summary>
        /// <param name="sender">The calling object</param>
        /// <param name="e">The event argument</param>
        /// <remarks>
        /// The following keys are always accepted:
        /// '\r' - will end editing
        /// '\e' - Will cancel editing
        /// '\b' - Backspace erase key
        ///  etc.
        /// </remarks>
        private void _ctrl_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Return, Escape, Backspace and char 3 always pass, so the view's own keys for ending,
            // cancelling and editing keep working.
            e.Handled = false;

            Char ch = e.KeyChar;

            // this handling is used by PxTreeListView for select, cancel and change
            // the items.
            if (ch == '\r') // select
                return;
            if (ch == (Char)27) // escape - cancel
                return;
            if (ch == '\b')
                return;
            if (ch == (Char)3)
                return;

            // the ch is a letter, so... return, letters are acceptable
            if (Char.IsLetter(ch))
                return;

            // the ch is a number, so... return, numbers are acceptable
            if (Char.IsNumber(ch))
                return;

            // activate filter
            if (String.IsNullOrEmpty(AllowCharacters))
                return;

            // Letters and digits never reach this line, so the list only matters for other
            // characters such as punctuation. Matching is an exact char comparison.
            e.Handled = !AllowCharacters.Contains(ch); 
        }
    }
}
