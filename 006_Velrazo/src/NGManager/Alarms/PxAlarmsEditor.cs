/*
 * Puts a ListView and a PropertyGrid side by side in a SplitContainer. Setting DefinitionsFileName
 * fills the manager and rebuilds the rows. Selecting a single row puts the alarm stored in its Tag
 * into the grid. A grid edit changes that alarm, and then the row's ID and text cells are
 * refreshed from it.
 */
using System.IO;
using System.Windows.Forms;

using Velrazo.Core.NGManagers;

namespace Velrazo.NGManager.Alarms
{
	/// <summary>
	/// Lists the alarm definitions of its own PxAlarmsManager, one row per alarm bit, and edits
	/// the selected one in a PropertyGrid.
	/// </summary>
	public class PxAlarmsEditor : UserControl
	{
		private ListView lvAlarms;
		private PropertyGrid pgAlarm;
		private SplitContainer splitContainer;

		private string _definitionsFileName = string.Empty;
		private PxAlarmsManager _manager = new PxAlarmsManager();

		public PxAlarmsEditor()
		{
			lvAlarms = new ListView();
			lvAlarms.Dock = DockStyle.Fill;
			lvAlarms.View = View.Details;
			lvAlarms.FullRowSelect = true;
			lvAlarms.GridLines = true;
			lvAlarms.HideSelection = false;
			lvAlarms.MultiSelect = false;
			lvAlarms.Columns.Add("Variabile", 120);
			lvAlarms.Columns.Add("Bit", 40);
			lvAlarms.Columns.Add("ID", 40);
			lvAlarms.Columns.Add("Testo", 200);
			lvAlarms.SelectedIndexChanged += new System.EventHandler(lvAlarms_SelectedIndexChanged);
			pgAlarm = new PropertyGrid();
			pgAlarm.Dock = DockStyle.Fill;
			pgAlarm.PropertyValueChanged += new PropertyValueChangedEventHandler(pgAlarm_PropertyValueChanged);
			splitContainer = new SplitContainer();
			splitContainer.Dock = DockStyle.Fill;
			splitContainer.Panel1.Controls.Add(lvAlarms);
			splitContainer.Panel2.Controls.Add(pgAlarm);
			Controls.Add(splitContainer);
		}

		public PxAlarmsManager Manager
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
				// The definitions are cleared first so that alarms from a previous file do not
				// stay; a missing file leaves the list empty.
				Manager.AlarmsDefinitions.Clear();
				if (File.Exists(_definitionsFileName))
					Manager.LoadDefinitions(_definitionsFileName);
				UpdateAlarmsList();
			}
		}

		protected virtual void UpdateAlarmsList()
		{
			lvAlarms.Items.Clear();
			// The grid is emptied along with the rows, so it does not keep showing an alarm that
			// is no longer listed.
			pgAlarm.SelectedObject = null;
			foreach (PxAlarmsDataCollection var in Manager.AlarmsDefinitions.Values)
			{
				foreach (PxAlarmData alarm in var.Values)
				{
					// Sub-item 0 is the variable name, so the added cells sit at 1 Bit, 2 ID and 3
					// Text; the Tag keeps the alarm for the grid.
					ListViewItem item = lvAlarms.Items.Add(var.VarName);
					item.Tag = alarm;
					item.SubItems.Add(alarm.Bit.ToString());
					item.SubItems.Add(alarm.Id.ToString());
					item.SubItems.Add(alarm.Text);
				}
			}
		}

		private void lvAlarms_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// A count other than one, as when a click deselects the row, empties the grid.
			pgAlarm.SelectedObject = lvAlarms.SelectedItems.Count == 1 ? lvAlarms.SelectedItems[0].Tag : null;
		}

		private void pgAlarm_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
		{
			if (lvAlarms.SelectedItems.Count != 1)
				return;
			ListViewItem item = lvAlarms.SelectedItems[0];
			PxAlarmData alarm = (PxAlarmData)item.Tag;
			// The grid has already written into the alarm; only the ID and text cells are
			// rewritten from it, and the variable and bit cells keep their text.
			item.SubItems[2].Text = alarm.Id.ToString();
			item.SubItems[3].Text = alarm.Text;
		}
	}
}
