using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Velrazo.TreeListView
{
    /// <summary>
    /// Defines a TreeListView Item
    /// </summary>
    public class PxTreeListViewItem
    {
        /// <summary>
        /// A reference to the TreeList View Item - internal use
        /// </summary>
        internal PxTreeListView _view = null;
        /// <summary>
        /// List of items on this item
        /// </summary>
        protected PxTreeListViewSubitems _subItems;
        /// <summary>
        /// The parent item
        /// </summary>
        protected PxTreeListViewItem _parentItem = null;
        /// <summary>
        /// Child item
        /// </summary>
        protected PxTreeListViewItems _childsItems = null;
        /// <summary>
        /// Current state
        /// </summary>
        protected ItemState _state = ItemState.isNormal;
        /// <summary>
        /// True to mark item as expanded
        /// </summary>
        protected Boolean _expanded = false;
        /// <summary>
        /// Default constructor
        /// </summary>
        public PxTreeListViewItem()
            : this(String.Empty, -1)
        {
        }
        /// <summary>
        /// Constructs an instance of the class
        /// </summary>
        /// <param name="text">The text to be used</param>
        public PxTreeListViewItem(String text)
            : this(text, -1)
        {
        }
        /// <summary>
        /// Constructs an instance of this class
        /// </summary>
        /// <param name="text">Mains text</param>
        /// <param name="imgIndex">The image index to be used</param>
        public PxTreeListViewItem(String text, Int32 imgIndex)
        {
            // Both lists must exist before Text is used. Text reads and writes sub item 0, which
            // is created here with the given text.
            _childsItems = new PxTreeListViewItems(this);
            _subItems = new PxTreeListViewSubitems(this);
            // Sub item 0 always holds the main text. If the sub item list is emptied, Text throws
            // ArgumentOutOfRangeException.
            _subItems.Add(text);
            ImageIndex = imgIndex;
            // Color.Empty means the item has no color of its own.
            ForeColor = Color.Empty;
            BackColor = Color.Empty;
        }
        /// <summary>
        /// Sets the owner control - internal use
        /// Also sets the childitems owner control
        /// </summary>
        internal PxTreeListView View
        {
            set
            {
                // Setting the view spreads down the whole subtree. The child collection sets View
                // on each child, and each child does the same for its own children.
                _view = value;

                if (_childsItems != null)
                    _childsItems.View = _view;
            }
            get
            {
                return _view;
            }
        }
        /// <summary>
        /// Gets the list of subitems
        /// </summary>
        public PxTreeListViewSubitems SubItems
        {
            get
            {
                return _subItems;
            }
        }
        /// <summary>
        /// Parent item. Null if this item is the root item.
        /// </summary>
        public PxTreeListViewItem ParentItem
        {
            get
            {
                return _parentItem;
            }
            set
            {
                _parentItem = value;
            }
        }
        /// <summary>
        /// Returns the topmost parent for this item
        /// </summary>
        /// <remarks>
        /// Actually returns the root item, but since the 
        /// root item is not visible in PxTreeListView,
        /// the most distant parent from the root is returned
        /// </remarks>
        public PxTreeListViewItem TopMostParent
        {
            get
            {
                // An item with no parent returns itself. Otherwise the loop stops at the ancestor
                // whose parent is null. For B under A under R, the result is R.
                if (ParentItem == null)
                    return this;

                PxTreeListViewItem p = ParentItem;
                for (; p != null; p = p.ParentItem)
                {
                    if (p.ParentItem == null)
                        break;
                }
                return p;
            }
        }
        /// <summary>
        /// Gets the child items
        /// </summary>
        public PxTreeListViewItems ChildItems
        {
            get
            {
                return _childsItems;
            }
        }
        /// <summary>
        /// True if the item contains child
        /// </summary>
        public Boolean HasChild
        {
            get
            {
                // _childsItems is never null after the constructor, so this needs no null check.
                return _childsItems.Count > 0;
            }
        }

        /// <summary>
        /// Gets or sets the main item text
        /// </summary>
        public String Text
        {
            get
            {
                return _subItems[0].Text;
            }
            set
            {
                _subItems[0].Text = value;
            }
        }
        /// <summary>
        /// This property is provided only for user.
        /// </summary>
        public Object Tag
        {
            get;
            set;
        }
        /// <summary>
        /// Gets or sets the image index. 
        /// </summary>
        public Int32 ImageIndex
        {
            set;
            get;
        }

        /// <summary>
        /// Gets or sets the item current state.
        /// </summary>
        public ItemState State
        {
            get
            {
                return _state;
            }
            set
            {
                _state = value;
            }
        }

        /// <summary>
        /// Set/Resets or return true if this item is expanded
        /// </summary>
        public Boolean Expanded
        {
            get
            {
                return _expanded;
            }
            set
            {
                // The flag is stored before the view is told. With no view, only the flag changes.
                // Setting the same value again still calls the view.
                _expanded = value;
                if (_view != null)
                {
                    if (!_expanded)
                        _view.CollapseItem(this);
                    else
                        _view.ExpandItem(this);
                }
            }
        }
        

        /// <summary>
        /// True if this item is visible. An item is visible if all 
        /// his parents are expanded.
        /// </summary>
        public Boolean IsVisible
        {
            get
            {
                // Items with no parent are always visible. Any other item needs every ancestor to
                // be expanded, the top one included. If A is expanded and B is collapsed, B's
                // children are hidden while B itself shows.
                if (ParentItem == null)
                    return true;
                
                Boolean res = true;
                PxTreeListViewItem ctrl = ParentItem;

                for (; ctrl != null; )
                {
                    if (!ctrl.Expanded)
                    {
                        res = false;
                        break;
                    }
                    ctrl = ctrl.ParentItem;
                }
                return res;
            }
        }
        /// <summary>
        /// Gets or sets the item foreground color
        /// </summary>
        public Color ForeColor
        {
            set;
            get;
        }
        /// <summary>
        /// Gets or sets the item background color
        /// </summary>
        public Color BackColor
        {
            set;
            get;
        }
        /// <summary>
        /// Calculate this item indent based on parent tree
        /// </summary>
        public Int32 CalculateIndent()
        {
            // Returns the nesting level as a count of ancestors, not pixels. A child of a
            // parentless item gives 1, and its child gives 2.
            if (ParentItem == null)
                return 0;

            Int32 res = 0;
            PxTreeListViewItem ctrl = ParentItem;
            for (; ctrl != null; )
            {
                res++;
                ctrl = ctrl.ParentItem;
            }
            return res;
        }
    }
}
