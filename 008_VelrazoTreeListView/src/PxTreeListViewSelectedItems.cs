using System;
using System.Collections.Generic;

namespace Velrazo.TreeListView
{
    /// <summary>
    /// This is the selected items list
    /// All items added to this list are flagged as selected also
    /// when the item is removed or cleared, all flags are cleared.
    /// </summary>
    public class PxTreeListViewSelectedItems : List<PxTreeListViewItem>
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public PxTreeListViewSelectedItems()
        {
        }
        /// <summary>
        /// Adds an item to this collection
        /// </summary>
        /// <param name="it">The item to be added</param>
        public void Add(PxTreeListViewItem it)
        {
            // Null is ignored. Duplicates are not filtered, so one item can be listed more than
            // once.
            if (it == null)
                return;
            base.Add(it);
            it.State = ItemState.isSelected;
        }
        /// <summary>
        /// Removes an item from this collection
        /// </summary>
        /// <param name="it">The item to be removed</param>
        /// <returns>True if removed</returns>
        public Boolean Remove(PxTreeListViewItem it)
        {
            Boolean res = base.Remove(it);
            // The state is reset to isNormal even when the item was not in the list and res is
            // false.
            it.State = ItemState.isNormal;
            
            return res;
        }
        /// <summary>
        /// Remove all items from the list
        /// </summary>
        public void RemoveAll()
        {
            // Same as Clear, so every listed item goes back to isNormal.
            this.Clear();
        }
        /// <summary>
        /// Clears all items on the collection
        /// </summary>
        public new void Clear()
        {
            // States are reset before clearing, because the list is the only way to reach those
            // items here.
            foreach (var item in this)
                item.State = ItemState.isNormal;
            base.Clear();
        }
    }
}
