/*
 * A text box that filters keystrokes in KeyDown: setting SuppressKeyPress stops the key's
 * character from being entered, and any key that matches no branch is entered unchanged.
 */
using System;
using System.Windows.Forms;

namespace PxEtCatConfig.Editors
{
    /// <summary>
    /// Object Name editor
    /// </summary>
    public class ObjectNameEditor : TextBox
    {
        public ObjectNameEditor()
        {
            this.KeyDown += new KeyEventHandler(This_KeyDown);
        }

        /// <summary>
        /// The branches are tested in order and only the first match applies.
        /// </summary>
        void This_KeyDown(object sender, KeyEventArgs e)
        {
            //
            // Printable characters:
            if (e.KeyValue == 190 && e.Shift)
            {
                // This case is tested before the plain dot and minus branch, which would otherwise
                // let the shifted key through.
                e.SuppressKeyPress = true;
            }
            else if (e.KeyValue == 190 || e.KeyValue == 189)
            {
                // "." dot and "-" minus
                return;
            }
            else if (e.KeyValue > 47 && e.KeyValue < 58)
            {
                // ASCII : 0-9
                e.SuppressKeyPress = true;
            }
            else if (e.KeyValue > 122)
            {
                e.SuppressKeyPress = true;
            }
            else if (e.KeyValue == 106 || e.KeyValue == 107 || e.KeyValue == 109 ||
                     e.KeyValue == 111)
            {
                //
                // Numeric pad operators
                e.SuppressKeyPress = true;
            }
        }
    }
}
