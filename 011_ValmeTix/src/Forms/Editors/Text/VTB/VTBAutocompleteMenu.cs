/*
 * Autocomplete menu that leaves its items to its owner. Each RequestItemsData call raises
 * FillSourceItemsRequest with the typed fragment, and a handler such as the one in PxVTBTextEditor
 * fills Items. With no handler, nothing is filled.
 */
using System;
using FastColoredTextBoxNS;
using System.Windows.Forms;

namespace ValmeTix.Forms.Editors.Text.VTB
{
	public class VTBAutocompleteMenu : AutocompleteMenu
	{

		#region Constructors

		public VTBAutocompleteMenu(FastColoredTextBox txt)
			: base(txt)
		{
		}
		#endregion

		public override void RequestItemsData(string text)
		{
			RaiseFillSourceItemsRequest(new FillSourceItemsEventArgs(text));
		}

		#region Event
		public event FillSourceItemsRequest FillSourceItemsRequest;

		protected void RaiseFillSourceItemsRequest(FillSourceItemsEventArgs e)
		{
			if (FillSourceItemsRequest != null)
				FillSourceItemsRequest(this, e);
		}
		#endregion
	}

	public class FillSourceItemsEventArgs : EventArgs
	{
		#region Constructors

		/// <summary>
		/// Each constructor chains to the two-argument one; Range defaults to null and Text to an
		/// empty string.
		/// </summary>
		public FillSourceItemsEventArgs()
			: this(null, string.Empty)
		{
		}

		public FillSourceItemsEventArgs(string text)
			: this(null, text)
		{
		}

		public FillSourceItemsEventArgs(Range range)
			: this(range, string.Empty)
		{
		}

		public FillSourceItemsEventArgs(Range range, string text)
		{
			this.Range = range;
			this.Text = text;
		}
		#endregion

		#region Public Properties
		public Range Range
		{
			get;
			set;
		}

		public string Text
		{
			get;
			set;
		}
		#endregion
	}
}
