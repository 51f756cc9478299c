/*
 * A user control that wraps a PxParametersList with up and down repeater buttons and a description
 * label. Most of its properties pass straight through to the list. Selecting a row puts the
 * localized description of that row's parameter into the label. The up and down buttons move the
 * single selection one row at a time, and select the first row when nothing is selected.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

using Velrazo.Core;
using Velrazo.Core.NGManagers;
using Velrazo.Core.Globalization;
using Velrazo.Forms;


namespace Velrazo.NGManager.Parameters
{
	public class PxParametersGrid : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.IContainer components;

		private PxParametersManager _parManager;

		private System.Windows.Forms.SplitContainer splitContainer;
		private PxParametersList poParList;
		private System.Windows.Forms.Label lbDescr;
		private Forms.PxRepeaterButton pxScrollListDown;
		private Forms.PxRepeaterButton pxScrollListUp;

		public PxParametersGrid()
		{
			InitializeComponent();
		}

		// Public Properties

		public PxParametersList ListCtrl{
			get{ return poParList; }
		}

		public NumberFormatInfo NumberFormatInfo
		{
			get{ return ListCtrl.NumberFormatInfo; }
			set{ ListCtrl.NumberFormatInfo = value;}
		}

		public PxParametersManager ParManager
		{
			get{ return _parManager; }
			set
			{
				// The manager is kept here and also handed to the list, which shows its
				// parameters.
				_parManager = value;
				poParList.ParManager = _parManager;
			}
		}

		public bool ReadOnly
		{
			get{ return poParList.ReadOnly;}
			set{ poParList.ReadOnly = value;}
		}
		
		/// <summary>
		/// Returns -1 unless exactly one row is selected; the list is set to single selection in
		/// the designer.
		/// </summary>
		public int SelectedItem
		{
			get
			{
				ListView.SelectedIndexCollection list = this.poParList.SelectedIndices;
				if(list.Count != 1)
					return -1; 
					
				return list[0];
			}
			// Values that are negative or not below Items.Count are ignored, so selecting -1 or an
			// index past the end leaves the selection as it is.
			set
			{
				// Nota: Questa controlla che l'indice rientri nell'intervallo
				if( value >= poParList.Items.Count)
					return;

				// Nota: Questa controlla ancora l'indice in quanto il valore potrebbe
				//       diventare negativo, specialmente se il valore è già negativo
				//       all'entrata della proprietà.
				if( value < 0 || value >= poParList.Items.Count)
					return;

				ListViewItem item = poParList.Items[value];
				// EnsureVisible scrolls the list so the newly selected row can be seen.
				item.Selected = true;
				item.EnsureVisible();
			}

		}

		public bool ShowParId
		{
			get{return poParList.ShowParId;}
			set
			{
				poParList.ShowParId = value;
			}
		}
		
		public bool GridLines
		{
			get{return poParList.GridLines;}
			set{poParList.GridLines = value;}
		}

		public ColumnHeaderStyle ColumnHeaderStyle
		{
			get{return poParList.HeaderStyle;}
			set{poParList.HeaderStyle = value;}
		}

		public System.Drawing.Image ScrollListDownImage
		{
			get{ return pxScrollListDown.Image;}
			set{ pxScrollListDown.Image = value;}
		}
		
		public System.Drawing.Image ScrollListUpImage
		{
			get{ return pxScrollListUp.Image;}
			set{ pxScrollListUp.Image = value;}
		}
		
		// Public Methods

		/// <summary>
		/// Aggiorna le informazioni visualizzate nella list con il testo
		/// senza leggere nuovamente il valore dei parametri.
		/// </summary>
		public virtual void UpdateText()
		{
			poParList.UpdateText();
		}
		
		public virtual void UpdateValues()
		{
			poParList.UpdateValues();
		}

		
		// Event Handlers

		private void poParList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			ListView.SelectedListViewItemCollection list = poParList.SelectedItems;
			if(list.Count != 1)
				return;

			ListViewItem item = list[0];
			if(item.Tag == null)
				return;

			PxParameterData par = item.Tag as PxParameterData;
				
			// The parameter's Description is used as the key into Locale.Instance, so the label
			// shows the translated text, not the key.
			lbDescr.Text = Locale.Instance[par.Description];
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged (e);

			// Gives the list focus each time the control is shown, so keyboard input goes to it.
			if(this.Visible)
				poParList.Select();
		}

		/// <summary>
		/// Mouse down and each repeat tick do the same work, so one press moves one row at once and
		/// holding the button keeps moving.
		/// </summary>
		private void pxScrollListUp_PxMouseDown(object sender, MouseEventArgs e)
		{
			if(SelectedItem < 0)
				this.SelectedItem = 0;
			else
				DecreaseSelection();
		}
		private void pxScrollListUp_RepeatData(object sender, EventArgs e)
		{
			if(SelectedItem < 0)
				this.SelectedItem = 0;
			else
				DecreaseSelection();
		}

		private void pxScrollListDown_PxMouseDown(object sender, MouseEventArgs e)
		{
			if(SelectedItem < 0)
				this.SelectedItem = 0;
			else
				IncreaseSelection();
		}

		private void pxScrollListDown_RepeatData(object sender, EventArgs e)
		{
			if(SelectedItem < 0)
				this.SelectedItem = 0;
			else
				IncreaseSelection();
		}

		/// <summary>
		/// Stops at the last row: with 5 rows, index 4 stays at 4, while index 2 becomes 3 through
		/// SelectedItem, which also scrolls it into view.
		/// </summary>
		private void IncreaseSelection()
		{
			ListView.SelectedIndexCollection list = this.poParList.SelectedIndices;
			if(list.Count != 1)
				return; 
				
			int index = list[0];

			if(index >= poParList.Items.Count - 1)
				return;
				
			index++;

			this.SelectedItem = index;
		}

		/// <summary>
		/// Stops at the first row: index 0 stays at 0, index 3 becomes 2.
		/// </summary>
		private void DecreaseSelection()
		{
			ListView.SelectedIndexCollection list = this.poParList.SelectedIndices;
			if(list.Count != 1)
				return; 
				
			int index = list[0];

			if(index == 0)
				return;
				
			index--;

			this.SelectedItem = index;
		}
		#region Component Designer generated code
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

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.splitContainer = new System.Windows.Forms.SplitContainer();
			this.pxScrollListDown = new Velrazo.Forms.PxRepeaterButton();
			this.pxScrollListUp = new Velrazo.Forms.PxRepeaterButton();
			this.poParList = new Velrazo.NGManager.Parameters.PxParametersList();
			this.lbDescr = new System.Windows.Forms.Label();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.Panel2.SuspendLayout();
			this.splitContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer
			// 
			this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this.splitContainer.Location = new System.Drawing.Point(0, 0);
			this.splitContainer.Name = "splitContainer";
			this.splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer.Panel1
			// 
			this.splitContainer.Panel1.Controls.Add(this.pxScrollListDown);
			this.splitContainer.Panel1.Controls.Add(this.pxScrollListUp);
			this.splitContainer.Panel1.Controls.Add(this.poParList);
			// 
			// splitContainer.Panel2
			// 
			this.splitContainer.Panel2.Controls.Add(this.lbDescr);
			this.splitContainer.Size = new System.Drawing.Size(388, 380);
			this.splitContainer.SplitterDistance = 279;
			this.splitContainer.TabIndex = 0;
			// 
			// pxScrollListDown
			// 
			this.pxScrollListDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.pxScrollListDown.EnableRepetition = false;
			this.pxScrollListDown.Image = null;
			this.pxScrollListDown.ImageIndex = -1;
			this.pxScrollListDown.ImageList = null;
			this.pxScrollListDown.Location = new System.Drawing.Point(313, 204);
			this.pxScrollListDown.Name = "pxScrollListDown";
			this.pxScrollListDown.RepeatTime = 100;
			this.pxScrollListDown.Size = new System.Drawing.Size(75, 75);
			this.pxScrollListDown.TabIndex = 2;
			this.pxScrollListDown.WaitRepeatTime = 200;
			this.pxScrollListDown.RepeatData += new Velrazo.Forms.RepeatData(this.pxScrollListDown_RepeatData);
			this.pxScrollListDown.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pxScrollListDown_PxMouseDown);
			// 
			// pxScrollListUp
			// 
			this.pxScrollListUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pxScrollListUp.EnableRepetition = false;
			this.pxScrollListUp.Image = null;
			this.pxScrollListUp.ImageIndex = -1;
			this.pxScrollListUp.ImageList = null;
			this.pxScrollListUp.Location = new System.Drawing.Point(313, 0);
			this.pxScrollListUp.Name = "pxScrollListUp";
			this.pxScrollListUp.RepeatTime = 100;
			this.pxScrollListUp.Size = new System.Drawing.Size(75, 75);
			this.pxScrollListUp.TabIndex = 1;
			this.pxScrollListUp.WaitRepeatTime = 200;
			this.pxScrollListUp.RepeatData += new Velrazo.Forms.RepeatData(this.pxScrollListUp_RepeatData);
			this.pxScrollListUp.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pxScrollListUp_PxMouseDown);
			// 
			// poParList
			// 
			this.poParList.AllowColumnReorder = true;
			this.poParList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.poParList.DoubleClickActivation = true;
			this.poParList.FullRowSelect = true;
			this.poParList.GridLines = true;
			this.poParList.HeaderRenderer = null;
			this.poParList.Location = new System.Drawing.Point(0, 0);
			this.poParList.MultiSelect = false;
			this.poParList.Name = "poParList";
			this.poParList.NumberFormatInfo = null;
			this.poParList.OwnerDraw = true;
			this.poParList.ParManager = null;
			this.poParList.ReadOnly = true;
			this.poParList.Size = new System.Drawing.Size(307, 279);
			this.poParList.TabIndex = 0;
			this.poParList.UseCompatibleStateImageBehavior = false;
			this.poParList.View = System.Windows.Forms.View.Details;
			this.poParList.SelectedIndexChanged += new System.EventHandler(this.poParList_SelectedIndexChanged);
			// 
			// lbDescr
			// 
			this.lbDescr.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lbDescr.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lbDescr.Location = new System.Drawing.Point(0, 0);
			this.lbDescr.Name = "lbDescr";
			this.lbDescr.Size = new System.Drawing.Size(388, 97);
			this.lbDescr.TabIndex = 0;
			// 
			// PxParametersGrid
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this.splitContainer);
			this.Name = "PxParametersGrid";
			this.Size = new System.Drawing.Size(388, 380);
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.Panel2.ResumeLayout(false);
			this.splitContainer.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		
	}
}
