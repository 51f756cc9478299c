using System;
using System.Drawing;

namespace Velrazo.TreeListView
{
    /// <summary>
    /// Defines a TreeListView subitem
    /// </summary>
    public class PxTreeListViewSubitem
    {
        /// <summary>
        /// The parent tree list view item
        /// </summary>
        protected PxTreeListViewItem _item;
        /// <summary>
        /// Constructs an instance of this class
        /// </summary>
        /// <param name="item">The owner item</param>
        public PxTreeListViewSubitem(PxTreeListViewItem item)
        {
            // Editor and Renderer start null. ImageIndex starts at 0, while the item constructor
            // uses -1 for its own ImageIndex.
            _item = item;
            SubTag = null;
            Format = "";
        }
        /// <summary>
        /// Returns the tree list view item container
        /// </summary>
        public PxTreeListViewItem Item
        {
            get
            {
                return _item;
            }
        }
        /// <summary>
        /// Gets or sets the text alignment
        /// </summary>
        public ContentAlignment TextAlign
        {
            set;
            get;
        }
        /// <summary>
        /// Gets or sets the Image alignment
        /// </summary>
        public ContentAlignment ImageAlign
        {
            set;
            get;
        }
        /// <summary>
        /// Gets or sets the image index
        /// </summary>
        public Int32 ImageIndex
        {
            set;
            get;
        }

        /// <summary>
        /// Gets or sets the Subitem main text.
        /// </summary>
        public String Text
        {
            set;
            get;
        }
        /// <summary>
        /// Gets or sets the subitem format string
        /// </summary>
        public String Format
        {
            set;
            get;
        }
        /// <summary>
        /// Sets or gets the subitem user data
        /// </summary>
        public Object SubTag
        {
            set;
            get;
        }
        /// <summary>
        /// Gets or sets the subitem editor.
        /// </summary>
        /// <remarks>
        /// this type must inherit from IPxTreeListViewSubitemEditor
        /// </remarks>
        public Type Editor
        {
            // The editor collection finds an editor only when its runtime type equals this Type
            // exactly. A null Editor selects the collection's first editor.
            set;
            get;
        }
        /// <summary>
        /// Gets or sets the subitem renderer
        /// </summary>
        /// <remarks>
        /// this type must inherit from IPxTreeListViewSubitemRenderer
        /// </remarks>
        public Type Renderer
        {
            // Holds a type, not an instance. Nothing here checks that it implements the renderer
            // interface.
            set;
            get;
        }
    }
}
