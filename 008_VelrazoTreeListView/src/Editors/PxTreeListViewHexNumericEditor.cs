using System;
using System.Windows.Forms;

namespace Velrazo.TreeListView.Editors
{
    /// <summary>
    /// Defines a editor which accepts only hexadecimal editor
    /// </summary>
    public class PxTreeListViewHexNumericEditor : PxTreeListViewNumericEditor
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public PxTreeListViewHexNumericEditor()
        {

        }
        /// <summary>
        /// Check keystroke for Hexadecimal notation
        /// </summary>
        /// <param name="ch">The Character</param>
        /// <returns>True if not a valid keystroke on hexadecimal notation</returns>
        protected override Boolean CheckChar(Char ch)
        {
            // Accepts 0-9, A-F and a-f. This replaces the base rule, so '.' is dropped. '$', '#',
            // '%', quote and Backspace still pass through the base switch.
            if (!char.IsDigit(ch) && (ch < 'A' || ch > 'F') &&
                                     (ch < 'a' || ch > 'f'))
                return true;
            return false;
        }
    }
}
