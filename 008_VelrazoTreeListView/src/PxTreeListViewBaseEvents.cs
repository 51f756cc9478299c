/*
 * Declares the delegate types for the tree list view's events: item add, remove, delete-all,
 * change, selection, expand and collapse, help requests, subitem edit start and end, and
 * owner-draw hooks. Item and edit delegates take PxTreeListViewEventArgs, and drawing delegates
 * take PxTreeListViewOwnerDrawEventArgs.
 */
using System.Windows.Forms;

namespace Velrazo.TreeListView
{
	#region Delegates

	public delegate void ItemAdded(object sender, PxTreeListViewEventArgs e);
	public delegate void ItemRemoved(object sender, PxTreeListViewEventArgs e);
	public delegate void ItemsDeleteAll(object sender, PxTreeListViewEventArgs e);
	public delegate void ItemModified(object sender, PxTreeListViewEventArgs e);
	public delegate void ItemSelected(object sender, PxTreeListViewEventArgs e);
	public delegate void ItemExpanded(object sender, PxTreeListViewEventArgs e);
	public delegate void ItemCollepsed(object sender, PxTreeListViewEventArgs e);
	public delegate void ItemHelpRequest(object sender, PxTreeListViewEventArgs e);

	public delegate void SubItemBeginEdit(object sender, PxTreeListViewEventArgs e);
	public delegate void SubItemEndEdit(object sender, PxTreeListViewEventArgs e);

	/// <summary>
	/// The four owner-draw delegates share one signature, so a single handler method can be
	/// attached to any of them.
	/// </summary>
	public delegate void DrawBackground(object sender, PxTreeListViewOwnerDrawEventArgs e);
	public delegate void DrawColumnHeader(object sender, PxTreeListViewOwnerDrawEventArgs e);
	public delegate void DrawItem(object sender, PxTreeListViewOwnerDrawEventArgs e);
	public delegate void DrawSubItem(object sender, PxTreeListViewOwnerDrawEventArgs e);
	#endregion

}
