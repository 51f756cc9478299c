using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Velrazo.TreeListView
{
    /// <summary>
    /// Defines a TreeListView column - base
    /// </summary>
    public class PxTreeListViewColumn
    {
        /// <summary>
        /// Both shorter constructors go through the main one, so every column starts unsortable
        /// with SortOrder.None.
        /// </summary>
        public PxTreeListViewColumn()
            : this(String.Empty, 0)
        {
        }
        public PxTreeListViewColumn(String text)
            : this(text, 0)
        {
        }
        /// <summary>
        /// Constructs a TreeView column
        /// </summary>
        /// <param name="text">The column text</param>
        /// <param name="width">The width of the column</param>
        public PxTreeListViewColumn(String text, Int32 width)
        {
            Text = text;
            Width = width;

            // Sorting is opt-in: a column sorts on click only after the host sets AllowItemsSort.
            AllowItemsSort = false;
            SortOrder = SortOrder.None;
        }
        /// <summary>
        /// The column Text
        /// </summary>
        public String Text
        {
            set;
            get;
        }
        /// <summary>
        /// The column width
        /// </summary>
        public Int32 Width
        {
            set;
            get;
        }
        /// <summary>
        /// This flag indicates if the column click clicking sorts the items accordingly.
        /// </summary>
        public Boolean AllowItemsSort
        {
            set;
            get;
        }
        /// <summary>
        /// The current sort order made against this column.
        /// </summary>
        public SortOrder SortOrder
        {
            set;
            get;
        }
    }
    /// <summary>
    /// Base class for treelistview columns owner. 
    /// </summary>
    public class PxTreeListViewColumns : List<PxTreeListViewColumn>
    {
        /// <summary>
        /// A reference to he treelistview control
        /// </summary>
        protected PxTreeListView _view = null;
        /// <summary>
        /// Constructs an instance of this class
        /// </summary>
        /// <param name="view">The treelistview control to be used</param>
        public PxTreeListViewColumns(PxTreeListView view)
        {
            _view = view;
        }
        /// <summary>
        /// Calculate the left value of a column
        /// </summary>
        /// <param name="idx">The column index to calculate</param>
        /// <returns>The column left position relative to the client area</returns>
        public Int32 ColumnLeft(Int32 idx)
        {
            // Sums the widths of the columns before idx. For widths 100, 50 and 80, idx 2 gives
            // 150 and idx 0 gives 0. An idx that is negative or past the end never matches, so it
            // gives the total width.
            Int32 res = 0;
            Int32 i = 0;
            for (i = 0; i < this.Count; i++)
            {
                if (i == idx)
                    break;
                res += this[i].Width; 
            }
            return res;
        }
        /// <summary>
        /// Gets the list width (total width of all columns)
        /// </summary>
        public Int32 Width
        {
            get
            {
                // Sum of every column width; an empty list gives 0.
                Int32 res = 0;
                foreach (var item in this)
                    res += item.Width;
                return res;
            }
        }
    }
}
