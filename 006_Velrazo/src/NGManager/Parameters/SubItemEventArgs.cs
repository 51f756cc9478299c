using System;
using System.Windows.Forms;

namespace Velrazo.NGManager.Parameters
{
	/// <summary>
	/// Identifies a ListView item and one of its sub-item columns.
	/// </summary>
	public class SubItemEventArgs : EventArgs {
	
		// Data members. 
	
		private ListViewItem _item;
		/// <summary>
		/// The constructor always overwrites this default.
		/// </summary>
		private int _subItemIndex = - 1;

		public SubItemEventArgs (ListViewItem item, int subItem) {
			_subItemIndex = subItem;
			_item = item;
		}
	
		/// <summary>
		/// The index of the sub-item associated with the event.
		/// </summary>
		public int SubItem 
		{ 
			get { return _subItemIndex; }
		}
		
		public ListViewItem Item
		{
			get { return _item; }
		}
	}

	/// <summary>
	/// Carries the edited text and a cancel flag. Both are settable, so a handler can change the
	/// text or cancel the edit.
	/// </summary>
	public class SubItemEndEditingEventArgs : SubItemEventArgs {
	
		// Data members.
		private string _text = string.Empty;
		private bool _cancel = true;

		/// <summary>
		/// Both the text and the cancel flag come from the caller and replace the field defaults.
		/// </summary>
		public SubItemEndEditingEventArgs(ListViewItem item, int subItem, string display, bool cancel) : base(item, subItem) {
			_text = display;
			_cancel = cancel;
		}
	
		/// <summary>
		/// The edited displayed text.
		/// </summary>
		public string DisplayText {
			get { return _text;} 
			set { _text = value;} 
		}
		
		/// <summary>
		/// Indicates whether editing was canceled.
		/// </summary>
		public bool Cancel {
			get { return _cancel; }
			set { _cancel = value;}
		}
	}
}
