namespace Velrazo.TreeListView.Editors
{
    /// <summary>
    /// Defines a combobox editor for boolean values
    /// </summary>
    public class PxTreeListViewBooleanEditor : PxTreeListViewComboEditor
    {
        /// <summary>
        /// Adds nothing to the combo editor; the values come from the provider.
        /// </summary>
        public PxTreeListViewBooleanEditor()
        {
        }
    }
}
