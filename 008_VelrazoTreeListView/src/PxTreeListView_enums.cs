using System;

namespace Velrazo.TreeListView
{
    /// <summary>
    /// Defines the PxTreeListViewItemState enumeration
    /// </summary> 
    public enum ItemState
    {
        /// <summary>
        /// Normal item
        /// </summary>
        isNormal = 0,
        /// <summary>
        /// Item selected
        /// </summary>
        isSelected = 1
    };
    /// <summary>
    /// Defines The PxTreeListView owner draw state
    /// </summary>
    [Flags]
    public enum PxOwnerDrawState
    {
        /// <summary>
        /// Do not draw the item
        /// </summary>
        odsNothing = 0,
        /// <summary>
        /// Draw the item if it is visible
        /// </summary>
        odsVisible = 1,
        /// <summary>
        /// Draw the item and subitems
        /// </summary>
        odsAll = 2,
        /// <summary>
        /// Draw the visible items and subitems
        /// </summary>
        odsVisibleAll = 3
    }

    /// <summary>
    /// Defines the PxTreeListView owner draw result
    /// </summary>
    public enum PxOwnerDrawResults
    {
        /// <summary>
        /// Indicates that the items were drawed. PxTreeListView does not redraw the items.
        /// </summary>
        odrDrawed = 0,
        /// <summary>
        /// Indicates that the items must be drawed. PxTreeListView draw the items after the Owner Draw call
        /// </summary>
        odrDefault = 1,
        /// <summary>
        /// Indicates that the items must be drawed. PxTreeListView draw the items before the Owner Draw call.
        /// </summary>
        odrUpdateOnly = 2
    }

}
