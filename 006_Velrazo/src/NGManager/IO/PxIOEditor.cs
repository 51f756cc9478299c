/*
 * Puts a ListView and a PropertyGrid side by side in a SplitContainer. Setting DefinitionsFileName
 * fills the manager and lists every state of every I/O word. Selecting one row puts the PxIOState
 * stored in its Tag into the grid. A grid edit changes that state, and then the row's text cell is
 * refreshed.
 */
using System.IO;
using System.Windows.Forms;

using Velrazo.Core.NGManagers;

namespace Velrazo.NGManager.IO
{
	/// <summary>
	/// Lists the I/O word definitions of its own PxIOStatusManager, one row per named bit, and
	/// edits the selected bit in a PropertyGrid.
	/// </summary>
	public class PxIOEditor : UserControl
	{
		private ListView lvIO;
		private PropertyGrid pgIO;
		private SplitContainer splitContainer;

		private string _definitionsFileName = string.Empty;
		private PxIOStatusManager _manager = new PxIOStatusManager();

		public PxIOEditor()
		{
			lvIO = new ListView();
			lvIO.Dock = DockStyle.Fill;
			lvIO.View = View.Details;
			lvIO.FullRowSelect = true;
			lvIO.GridLines = true;
			lvIO.HideSelection = false;
			lvIO.MultiSelect = false;
			lvIO.Columns.Add("Variabile", 120);
			lvIO.Columns.Add("Tipo", 60);
			lvIO.Columns.Add("Bit", 40);
			lvIO.Columns.Add("Testo", 200);
			lvIO.SelectedIndexChanged += new System.EventHandler(lvIO_SelectedIndexChanged);
			pgIO = new PropertyGrid();
			pgIO.Dock = DockStyle.Fill;
			pgIO.PropertyValueChanged += new PropertyValueChangedEventHandler(pgIO_PropertyValueChanged);
			splitContainer = new SplitContainer();
			splitContainer.Dock = DockStyle.Fill;
			splitContainer.Panel1.Controls.Add(lvIO);
			splitContainer.Panel2.Controls.Add(pgIO);
			Controls.Add(splitContainer);
		}

		public PxIOStatusManager Manager
		{
			get { return _manager; }
		}

		/// <summary>
		/// Setting it reloads the definitions from the file, when it exists, and rebuilds the list.
		/// </summary>
		public string DefinitionsFileName
		{
			get { return _definitionsFileName; }
			set
			{
				_definitionsFileName = value;
				// The data is cleared first so that words from a previous file do not stay; a
				// missing file leaves the list empty.
				Manager.IoData.Clear();
				if (File.Exists(_definitionsFileName))
					Manager.LoadDefinitions(_definitionsFileName);
				UpdateIOList();
			}
		}

		protected virtual void UpdateIOList()
		{
			lvIO.Items.Clear();
			// The grid is emptied along with the rows, so it does not keep showing a state that is
			// no longer listed.
			pgIO.SelectedObject = null;
			foreach (PxIOData data in Manager.IoData)
			{
				foreach (PxIOState state in data.States.Values)
				{
					// Sub-item 0 is the variable name, so the added cells sit at 1 type, 2 bit
					// index and 3 text.
					ListViewItem item = lvIO.Items.Add(data.VarName);
					item.Tag = state;
					item.SubItems.Add(data.VarType.ToString());
					item.SubItems.Add(state.Index.ToString());
					item.SubItems.Add(state.Text);
				}
			}
		}

		private void lvIO_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// A count other than one, as when a click deselects the row, empties the grid.
			pgIO.SelectedObject = lvIO.SelectedItems.Count == 1 ? lvIO.SelectedItems[0].Tag : null;
		}

		private void pgIO_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
		{
			if (lvIO.SelectedItems.Count != 1)
				return;
			ListViewItem item = lvIO.SelectedItems[0];
			// The grid has already written into the state; only the text cell is rewritten, and
			// the other cells keep their text.
			item.SubItems[3].Text = ((PxIOState)item.Tag).Text;
		}
	}
}
