/*
 * Defines the contract for a subitem editor that is started on a subitem and then stopped, plus a
 * provider that returns an object array for each subitem.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace Velrazo.TreeListView.Editors
{
	public interface IPxTreeListViewSubitemEditor
	{
		void StartEdit(PxTreeListViewSubitem si);
		void StopEdit(Boolean update);
		Boolean IsEditing {get;}
		IPxTreeListViewSubitemEditorProvider Provider {get; set;}
	}

	public interface IPxTreeListViewSubitemEditorProvider
	{
		object[] GetData(object sender, PxTreeListViewSubitem si);
	}
}
