/*
 * A user control that shows the parameters of a PxParametersManager in a three-column ListView
 * (ID, name, value) and edits the selected one in a PropertyGrid. Setting DefinitionsFileName or
 * ParValuesFileName loads that file into the manager and then rebuilds the whole list. Editing in
 * the grid refreshes only the selected row. The toolbar adds and removes parameters in both the
 * manager and the list, and saves the definitions. The editor registers itself as the manager's
 * provider, so every value shown is formatted with this control's number format.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;

using Velrazo.Core.NGManagers;
using Velrazo.Core;

namespace Velrazo.NGManager.Parameters
{
	public class PxParametersEditor : UserControl, IPxParProvider
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListView lvParameters;
		private System.Windows.Forms.PropertyGrid pgParameter;
		private System.Windows.Forms.SplitContainer splitContainer;
		private System.Windows.Forms.ColumnHeader colID;
		private System.Windows.Forms.ColumnHeader colName;
		private System.Windows.Forms.ColumnHeader colValore;
		private System.Windows.Forms.ToolStrip toolStrip;
		private System.Windows.Forms.ToolStripButton btnAddPar;
		private System.Windows.Forms.ToolStripButton btnRemovePar;
		private System.Windows.Forms.ToolStripButton btnSave;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;

		private string _definitionsFileName = string.Empty;
		private string _parValuesFileName = string.Empty;

		/// <summary>
		/// Uses "." as the decimal separator whatever the current culture, so a value of two and a
		/// half is always shown as "2.5".
		/// </summary>
		private NumberFormatInfo _ni;

		private Velrazo.Core.NGManagers.PxParametersManager _manager = null;

		public PxParametersEditor()
		{
			InitializeComponent();

			// The manager is created here and gets this editor as its Provider, so
			// Manager.Provider.NumberFormatInfo, used to format list values below, resolves to
			// _ni.
			_manager = new PxParametersManager();
			_manager.Provider = this;

			_ni = new NumberFormatInfo();
			_ni.NumberDecimalSeparator = ".";
		}

		//
		// Public Methods
		// 

		public Velrazo.Core.NGManagers.PxParametersManager Manager
		{
			get { return _manager; }
		}
		
		/// <summary>
		/// Definitions
		/// </summary>
		[Browsable(false)]
		public string DefinitionsFileName
		{
			get { return _definitionsFileName; }
			set 
			{ 
				_definitionsFileName = value;
				// Loading comes first so that UpdateParsList sees the parameters just read from
				// the file.
				Manager.LoadDefinitions(_definitionsFileName);
				
				UpdateParsList();
			}
		}
		
		public string ParValuesFileName
		{
			get { return _parValuesFileName; }
			set 
			{ 
				_parValuesFileName = value;
				// The values file is loaded into the same manager, and the list is rebuilt so the
				// Value column shows the loaded values.
				Manager.Load(_parValuesFileName);
				
				UpdateParsList();
			}
		}

		//
		// IPxParProvider Interface
		//

		public void WriteParameter(PxParameterData pd, double val)
		{
		}

		public double ReadParameter(PxParameterData pd)
		{
			return 0;
		}

		public NumberFormatInfo NumberFormatInfo
		{
			get{return _ni;}
		}
		
		//
		//
		//
		
		protected virtual void UpdateParsList()
		{
			// remove all parameters
			lvParameters.Items.Clear();

			// The list has already been cleared, so with no manager it stays empty.
			if(Manager==null)
				return;

			foreach(PxParameterData par in Manager.Parameters)
			{
				// Tag keeps the parameter object itself, which lets the selection and toolbar
				// handlers map a row back to its parameter.
				ListViewItem item = lvParameters.Items.Add(par.Id.ToString());

				item.Tag = par;
				item.SubItems.Add(par.DisplayName);

				item.SubItems.Add(  par.Value.ToString(Manager.Provider.NumberFormatInfo) );
			}
		}

		/// <summary>
		/// Rewrites the three columns of the selected row, but only when that row's Tag is the same
		/// object as par; with no selection, several selected rows or another parameter, nothing
		/// changes.
		/// </summary>
		protected virtual void UpdateParData(PxParameterData par)
		{
			ListView.SelectedListViewItemCollection list = lvParameters.SelectedItems;
			if(list.Count != 1)
				return;

			ListViewItem item = list[0];
			if(item.Tag == null)
				return;

			if((item.Tag as PxParameterData)!=par)
				return;

			item.SubItems[0].Text = par.Id.ToString();
			item.SubItems[1].Text = par.DisplayName;
			item.SubItems[2].Text = par.Value.ToString(Manager.Provider.NumberFormatInfo);
		}
		
		//
		// Event Handlers 
		//
		
		private void lvParameters_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The grid is cleared first, so it stays empty whenever the selection is not exactly
			// one tagged parameter.
			pgParameter.SelectedObject = null;

			ListView.SelectedListViewItemCollection list = lvParameters.SelectedItems;
			if(list.Count != 1)
				return;

			ListViewItem item = list[0];
			if(item.Tag == null)
				return;

			PxParameterData par = item.Tag as PxParameterData;
			if(par == null)
				return;

			pgParameter.SelectedObject = par;
		}

		private void pgParameter_PropertyValueChanged(object s, System.Windows.Forms.PropertyValueChangedEventArgs e)
		{
			ListView.SelectedListViewItemCollection list = lvParameters.SelectedItems;
			if(list.Count != 1)
				return;

			ListViewItem item = list[0];
			if(item.Tag == null)
				return;

			PxParameterData par = item.Tag as PxParameterData;
			if(par == null)
				return;

			// A grid edit may change the name or the value, so the row text is refreshed from the
			// edited object.
			UpdateParData(par);
		}

		// 
		// TOOL BAR
		//

		private void btnAddPar_Click(object sender, System.EventArgs e)
		{
			if(Manager==null)
				return;

			//Add par
			PxParameterData par = new PxParameterData();
			// The new parameter goes into the manager first, then a row showing the values the new
			// object starts with is added for it.
			Manager.Parameters.Add(par);

			// Add item to parameters list
			ListViewItem newItem = lvParameters.Items.Add(par.Id.ToString());

			newItem.Tag = par;
			newItem.SubItems.Add(par.DisplayName);
			newItem.SubItems.Add(par.Value.ToString(Manager.Provider.NumberFormatInfo));

			// Selecting the new row also raises SelectedIndexChanged, which sets the grid; the
			// assignment below sets it directly as well.
			newItem.Selected = true;
			newItem.EnsureVisible();

			pgParameter.SelectedObject = par;
		}

		private void btnRemovePar_Click(object sender, System.EventArgs e)
		{
			if(Manager==null)
				return;

			ListView.SelectedListViewItemCollection list = lvParameters.SelectedItems;
			if(list.Count != 1)
				return;

			ListViewItem item = list[0];
			if(item.Tag == null)
				return;

			PxParameterData par = item.Tag as PxParameterData;
			if(par == null)
				return;

			// The row is removed only when the manager actually removed the parameter, keeping the
			// list and the collection matched.
			if(!Manager.Parameters.Remove(par))
				return;

			lvParameters.Items.Remove(item);
			pgParameter.SelectedObject = null;
		}

		private void btnSave_Click(object sender, System.EventArgs e)
		{
			// With no definitions path the user is asked for one; cancelling returns without
			// saving. The path is stored in the field, not the property, so no reload happens.
			if(string.IsNullOrEmpty(_definitionsFileName))
			{
				SaveFileDialog saveDlg = new SaveFileDialog();
				if(saveDlg.ShowDialog()!=DialogResult.OK)
					return;

				_definitionsFileName = saveDlg.FileName;
			}

			_manager.SaveDefinitions(_definitionsFileName);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PxParametersEditor));
			this.toolStrip = new System.Windows.Forms.ToolStrip();
			this.btnAddPar = new System.Windows.Forms.ToolStripButton();
			this.btnRemovePar = new System.Windows.Forms.ToolStripButton();
			this.lvParameters = new System.Windows.Forms.ListView();
			this.colID = new System.Windows.Forms.ColumnHeader();
			this.colName = new System.Windows.Forms.ColumnHeader();
			this.colValore = new System.Windows.Forms.ColumnHeader();
			this.pgParameter = new System.Windows.Forms.PropertyGrid();
			this.splitContainer = new System.Windows.Forms.SplitContainer();
			this.btnSave = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStrip.SuspendLayout();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.Panel2.SuspendLayout();
			this.splitContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStrip
			// 
			this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.btnSave,
				this.toolStripSeparator1,
				this.btnAddPar,
				this.btnRemovePar});
			this.toolStrip.Location = new System.Drawing.Point(0, 0);
			this.toolStrip.Name = "toolStrip";
			this.toolStrip.Size = new System.Drawing.Size(419, 25);
			this.toolStrip.TabIndex = 2;
			this.toolStrip.Text = "toolStrip";
			// 
			// btnAddPar
			// 
			this.btnAddPar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnAddPar.Image = ((System.Drawing.Image)(resources.GetObject("btnAddPar.Image")));
			this.btnAddPar.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnAddPar.Name = "btnAddPar";
			this.btnAddPar.Size = new System.Drawing.Size(23, 22);
			this.btnAddPar.Text = "Aggiungi parametro";
			this.btnAddPar.Click += new System.EventHandler(this.btnAddPar_Click);
			// 
			// btnRemovePar
			// 
			this.btnRemovePar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnRemovePar.Image = ((System.Drawing.Image)(resources.GetObject("btnRemovePar.Image")));
			this.btnRemovePar.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnRemovePar.Name = "btnRemovePar";
			this.btnRemovePar.Size = new System.Drawing.Size(23, 22);
			this.btnRemovePar.Text = "Rimuovi parametro";
			this.btnRemovePar.Click += new System.EventHandler(this.btnRemovePar_Click);
			// 
			// lvParameters
			// 
			this.lvParameters.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
				this.colID,
				this.colName,
				this.colValore});
			this.lvParameters.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvParameters.FullRowSelect = true;
			this.lvParameters.GridLines = true;
			this.lvParameters.HideSelection = false;
			this.lvParameters.Location = new System.Drawing.Point(0, 0);
			this.lvParameters.MultiSelect = false;
			this.lvParameters.Name = "lvParameters";
			this.lvParameters.Size = new System.Drawing.Size(100, 310);
			this.lvParameters.TabIndex = 0;
			this.lvParameters.UseCompatibleStateImageBehavior = false;
			this.lvParameters.View = System.Windows.Forms.View.Details;
			this.lvParameters.SelectedIndexChanged += new System.EventHandler(this.lvParameters_SelectedIndexChanged);
			// 
			// colID
			// 
			this.colID.Text = "ID";
			// 
			// colName
			// 
			this.colName.Text = "Nome";
			this.colName.Width = 250;
			// 
			// colValore
			// 
			this.colValore.Text = "Valore";
			this.colValore.Width = 100;
			// 
			// pgParameter
			// 
			this.pgParameter.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pgParameter.Location = new System.Drawing.Point(0, 0);
			this.pgParameter.Name = "pgParameter";
			this.pgParameter.Size = new System.Drawing.Size(315, 310);
			this.pgParameter.TabIndex = 1;
			this.pgParameter.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.pgParameter_PropertyValueChanged);
			// 
			// splitContainer
			// 
			this.splitContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this.splitContainer.Location = new System.Drawing.Point(0, 28);
			this.splitContainer.Name = "splitContainer";
			// 
			// splitContainer.Panel1
			// 
			this.splitContainer.Panel1.Controls.Add(this.lvParameters);
			// 
			// splitContainer.Panel2
			// 
			this.splitContainer.Panel2.Controls.Add(this.pgParameter);
			this.splitContainer.Size = new System.Drawing.Size(419, 310);
			this.splitContainer.SplitterDistance = 100;
			this.splitContainer.TabIndex = 3;
			// 
			// btnSave
			// 
			this.btnSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.btnSave.Image = ((System.Drawing.Image)(resources.GetObject("btnSave.Image")));
			this.btnSave.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnSave.Name = "btnSave";
			this.btnSave.Size = new System.Drawing.Size(23, 22);
			this.btnSave.Text = "Salva parametri";
			this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			// 
			// PxParametersEditor
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this.toolStrip);
			this.Controls.Add(this.splitContainer);
			this.Name = "PxParametersEditor";
			this.Size = new System.Drawing.Size(419, 338);
			this.toolStrip.ResumeLayout(false);
			this.toolStrip.PerformLayout();
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.Panel2.ResumeLayout(false);
			this.splitContainer.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
