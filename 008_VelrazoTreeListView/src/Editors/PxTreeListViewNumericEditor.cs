using System;
using System.Windows.Forms;
using System.Linq;

namespace Velrazo.TreeListView.Editors
{
    /// <summary>
    /// Defines a editor which accepts only Numeric digits
    /// </summary>
    public class PxTreeListViewNumericEditor : PxTreeListViewCtrlEditorBase
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public PxTreeListViewNumericEditor()
        {
        }
        /// <summary>
        /// Initiaizes the inplace editor
        /// </summary>
        protected override void Init()
        {
            base.Init();
        
            // The key filter is added on top of the base multiline text box.
            _ctrl.KeyPress += new KeyPressEventHandler(ctrl_KeyPress);
        }
        /// <summary>
        /// Event handler for textbox keypress event
        /// </summary>
        /// <param name="sender">The calling object</param>
        /// <param name="e">The event argument</param>
        private void ctrl_KeyPress(object sender, KeyPressEventArgs e)
        {
            switch(e.KeyChar)
            {
                // These characters are accepted without calling CheckChar, so they also get past
                // the hexadecimal override.
                case '$':
                case '#':
                case '\b':
                case '%':
                case '\'':
                    return;
                default:
                    // Handled set to true means the text box drops the character.
                    e.Handled = CheckChar(e.KeyChar);
                    break;
            }

        }
        /// <summary>
        /// Check character to accept
        /// </summary>
        /// <param name="ch">The character</param>
        /// <returns>Return true if invalid character</returns>
        protected virtual Boolean CheckChar(Char ch)
        {
            // for dot separator, only accept one
            if (ch == '.' && _ctrl.Text.Contains('.'))
                return true;

            // Accepts decimal digits and '.', but only while the current text has no '.'. With
            // "12.5" already typed, another '.' is dropped.
            return !char.IsDigit(ch) && ch != '.';
        }
    }
}
