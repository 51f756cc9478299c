using System;
using System.Collections.Generic;

namespace Velrazo.TreeListView
{
    /// <summary>
    /// Defines a TreeListViewSubitem collection
    /// </summary>
    public class PxTreeListViewSubitems : List<PxTreeListViewSubitem>
    {
        /// <summary>
        /// Item owner
        /// </summary>
        protected PxTreeListViewItem _item;
        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="item">The item owner</param>
        public PxTreeListViewSubitems(PxTreeListViewItem item)
        {
            // Sub items made by Add(text) get this owner. Add(si) keeps whatever owner si already
            // has.
            _item = item;
        }
        /// <summary>
        /// The owner item
        /// </summary>
        public PxTreeListViewItem Item
        {
            get
            {
                return _item;
            }
        }
        /// <summary>
        /// Add a subitem to this collection
        /// </summary>
        /// <param name="si">The subitem to be added</param>
        /// <returns>The added subitem</returns>
        public PxTreeListViewSubitem Add(PxTreeListViewSubitem si)
        {
            // No null or duplicate check. The same instance is returned so calls can be chained.
            base.Add(si);
            return si;
        }

        /// <summary>
        /// Adds an subitem to this collection
        /// </summary>
        /// <param name="text">The subitem main text</param>
        /// <returns>The subitem added</returns>
        public PxTreeListViewSubitem Add(String text)
        {
            PxTreeListViewSubitem si = new PxTreeListViewSubitem(this.Item);
            si.Text = text;
            return Add(si);
        }
        /// <summary>
        /// Look for an item in this collection
        /// </summary>
        /// <param name="si">The subitem to find</param>
        /// <returns>The index, -1 if not found</returns>
        public Int32 FindIndex(PxTreeListViewSubitem si)
        {
            // Compares by reference. A null or absent sub item gives -1. The control editor uses
            // this index as IdSubItem in the end-edit event.
            if (si == null)
                return -1;

            for (Int32 i = 0; i < Count; i++)
                if (this[i] == si)
                    return i;

            return -1;
        }
    }
}
