using System;
using System.Collections.Generic;

namespace Velrazo.TreeListView
{
    /// <summary>
    /// Defines a list of small items
    /// all items added to this list has it parent set
    /// </summary>
    public class PxTreeListViewItems : List<PxTreeListViewItem>
    {
        /// <summary>
        /// Our parent item. Also stored here for easy use
        /// </summary>
        protected PxTreeListViewItem _parent;
        /// <summary>
        /// A reference to the PxTreeListView control for internal use
        /// </summary>
        internal PxTreeListView _view = null;
        /// <summary>
        /// The PxTreeListViewItems constructor
        /// </summary>
        /// <param name="parent">The parent item</param>
        public PxTreeListViewItems(PxTreeListViewItem parent)
        {
            // The owning item's constructor builds this list while its own view is still null. So
            // _view stays null here until the item's View setter spreads it down.
            _parent = parent;
            if (_parent != null)
                _view = _parent.View;
        }
        /// <summary>
        /// Sets the owner control - internal use only
        /// also sets the owner control on all items added to this collection
        /// </summary>
        internal PxTreeListView View
        {
            set
            {
                // Pushes the view to every item already in the list. Each item passes it on to its
                // own children.
                _view = value;
                foreach (var item in this)
                    item.View = _view;
            }
            get
            {
                return _view;
            }
        }
        /// <summary>
        /// Adds an item to this collection
        /// </summary>
        /// <param name="text">Item main text</param>
        /// <returns>The item added</returns>
        public PxTreeListViewItem Add(String text)
        {
            // Parent and view are linked before the item is added and the view is notified. This
            // way the notification sees a fully attached item.
            PxTreeListViewItem it = new PxTreeListViewItem();
            it.Text = text;
            it.ParentItem = _parent;
            it.View = View;
            base.Add(it);

            if (View != null)
                View.InvokeAddItem(this.Count - 1);

            return it;
        }
        /// <summary>
        /// Add an item to this collection
        /// </summary>
        /// <param name="it">The item to be added</param>
        public void Add(PxTreeListViewItem it)
        {
            it.ParentItem = _parent;
            it.View = View;
            base.Add(it);

            if (View != null)
                View.InvokeAddItem(this.Count - 1);
        }
        /// <summary>
        /// Insert an item at a defined position
        /// </summary>
        /// <param name="idx">The position</param>
        /// <param name="it">The item to be added</param>
        public void Insert(Int32 idx, PxTreeListViewItem it)
        {
            // Parent and view are set the same way as in Add before the item goes into the list.
            it.ParentItem = _parent;
            it.View = View;
            base.Insert(idx, it);

            if (View != null)
                View.InvokeAddItem(idx);
        }
        /// <summary>
        /// Removes an item from this control
        /// </summary>
        /// <param name="it">The itme to be removed</param>
        /// <returns>False if the item does not exists</returns>
        public Boolean Remove(PxTreeListViewItem it)
        {
            // An item not in this list returns false and nothing is changed.
            if (!this.Contains(it))
                return false;

            // force remove childs items
            if (it.HasChild)
            {
                // Children are removed from last to first so the remaining indexes stay valid as
                // the list shrinks. Each removal goes through this same method on the child's
                // collection, so grandchildren go too. Each child is also taken out of the view's
                // Items.
                for (Int32 i = it.ChildItems.Count - 1; i >= 0; i--)
                {
                    PxTreeListViewItem citem = it.ChildItems[i];
                    it.ChildItems.Remove(citem);
                    if (View != null)
                        View.Items.Remove(citem);
                }
            }
            
            // The index is taken before removal, because IndexOf gives -1 once the item is gone.
            Int32 idx = this.IndexOf(it);

            Boolean res = base.Remove(it);
            
            if (View != null)
                View.InvokeRemoveItem(idx);

            return res;
        }
        /// <summary>
        /// Clear this list
        /// </summary>
        public new void Clear()
        {
            // The view gets one clear notification for the whole list, not one per item. The items
            // keep their ParentItem and View.
            base.Clear();

            if (View != null)
                View.InvokeClearItems();
        }

        /// <summary>
        /// Find an item in this collection
        /// </summary>
        /// <param name="it">The item to find</param>
        /// <returns>The item index. -1 if not found</returns>
        public Int32 FindIndex(PxTreeListViewItem it)
        {
            // Compares by reference. A null item or an item not in the list gives -1.
            if (it == null)
                return -1;

            for (Int32 i = 0; i < this.Count; i++)
                if (this[i] == it)
                    return i;

            return -1;
        }
    }
}
