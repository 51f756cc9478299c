using System;
using System.Windows.Forms;
using System.Drawing;

namespace Velrazo.TreeListView
{
    /// <summary>
    /// The PxTreeListView Owner Draw event args
    /// </summary>
    public class PxTreeListViewOwnerDrawEventArgs : EventArgs
    {
        /// <summary>
        /// Private graphics object reference
        /// </summary>
        protected Graphics _gr;
        /// <summary>
        /// Constructs an instance of this class
        /// </summary>
        /// <param name="gr">The graphics object</param>
        public PxTreeListViewOwnerDrawEventArgs(Graphics gr)
            : this(gr, PxOwnerDrawState.odsAll, null, 0, Rectangle.Empty)
        {
        }
        /// <summary>
        /// Constructs an instance of this class
        /// </summary>
        /// <param name="gr">The graphics object</param>
        /// <param name="state">The owner draw state</param>
        /// <param name="item">The item</param>    
        public PxTreeListViewOwnerDrawEventArgs(Graphics gr, PxOwnerDrawState state, PxTreeListViewItem item)
            : this(gr, state, item, 0, Rectangle.Empty)
        {
        }
        /// <summary>
        /// Constructs an instance of this class
        /// </summary>
        /// <param name="gr">The graphics object</param>
        /// <param name="state">The owner draw state</param>
        /// <param name="item">The item</param>    
        /// <param name="idSubItem">The subitem</param>
        public PxTreeListViewOwnerDrawEventArgs(Graphics gr, PxOwnerDrawState state, PxTreeListViewItem item, Int32 idSubItem)
            : this(gr, state, item, idSubItem, Rectangle.Empty)
        {
        }
        /// <summary>
        /// Constructs an instance of this class
        /// </summary>
        /// <param name="gr">The graphics object</param>
        /// <param name="state">The owner draw state</param>
        /// <param name="item">The item</param>    
        /// <param name="idSubItem">The subitem</param>
        /// <param name="rc">The draw rectangle instance</param>
        public PxTreeListViewOwnerDrawEventArgs(Graphics gr, PxOwnerDrawState state, PxTreeListViewItem item, 
                                                Int32 idSubItem, Rectangle rc)
        {
            // Only the graphics object is read-only; the handler can change every other value. The
            // constructor that takes just the graphics uses odsAll, no item, sub item 0 and an
            // empty rectangle.
            _gr = gr;
            Item = item;
            IdSubItem = idSubItem;
            Rect = rc;
            DrawState = state;
            // Starts at odrDefault, so a handler that leaves DrawResult alone keeps the default
            // drawing result.
            DrawResult = PxOwnerDrawResults.odrDefault;
        }
        /// <summary>
        /// The graphics object
        /// </summary>
        public Graphics Graphics
        {
            get
            {
                return _gr;
            }
        }
        /// <summary>
        /// Gets or sets the column index
        /// </summary>
        public Int32 ColumnIndex
        {
            // No constructor sets this, so it is 0 until the raiser assigns it.
            set;
            get;
        }
        /// <summary>
        /// Gets or sets the item
        /// </summary>
        public PxTreeListViewItem Item
        {
            set;
            get;
        }
        /// <summary>
        /// Gets ot sets the subitem
        /// </summary>
        public Int32 IdSubItem
        {
            set;
            get;
        }
        /// <summary>
        /// Gets or sets the result of draw operation
        /// </summary>
        public PxOwnerDrawResults DrawResult
        {
            set;
            get;
        }
        /// <summary>
        /// Gets or sets the draw state
        /// </summary>
        public PxOwnerDrawState DrawState
        {
            set;
            get;
        }
        /// <summary>
        /// The Draw rectangle
        /// </summary>
        public Rectangle Rect
        {
            // Rectangle.Empty unless the full constructor was given a rectangle.
            set;
            get;
        }

        /// <summary>
        /// Gets or sets the widht of each item indentation
        /// </summary>
        public Int32 ItemIndent
        {
            // No constructor sets this either; it stays 0 unless assigned.
            get;
            set;
        }
    }
}
