/*
 * A tabbed control that hosts the parameter, IO and alarm editors. Setting DefinitionsFileName
 * passes the same path to all three editors, while ParValuesFileName goes only to the parameter
 * editor. Save writes the definitions from all three managers into one file. If that file does not
 * exist yet, Save first creates an empty XML skeleton.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.IO;

using Velrazo.Core.NGManagers;
using Velrazo.Core;
using Velrazo.Core.Xml;

namespace Velrazo.NGManager
{
	public class PxTargetEditor : System.Windows.Forms.UserControl
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TabControl tcTarget;
		private System.Windows.Forms.TabPage tpParamaters;
		private Velrazo.NGManager.Parameters.PxParametersEditor pxParametersEditor;
		private System.Windows.Forms.TabPage tpIO;
		private System.Windows.Forms.TabPage tpAlarms;
		private Velrazo.NGManager.Alarms.PxAlarmsEditor pxAlarmsEditor;
		private Velrazo.NGManager.IO.PxIOEditor pxIOEditor;

		private string _definitionsFileName = string.Empty;
		private string _parValuesFileName = string.Empty;

		public PxTargetEditor()
		{
			InitializeComponent();
		}

		[Browsable(false)]
		public string DefinitionsFileName
		{
			get { return _definitionsFileName; }
			set 
			{ 
				_definitionsFileName = value;
				// The parameter editor loads the definitions from this path and rebuilds its list
				// as soon as it is set.
				pxParametersEditor.DefinitionsFileName = _definitionsFileName;
				pxAlarmsEditor.DefinitionsFileName = _definitionsFileName;
				pxIOEditor.DefinitionsFileName = _definitionsFileName;
			}
		}

		public string ParValuesFileName
		{
			get { return _parValuesFileName; }
			set 
			{ 
				_parValuesFileName = value;
				pxParametersEditor.ParValuesFileName = _parValuesFileName;
			}
		}

		public Velrazo.Core.NGManagers.PxParametersManager ParManager
		{
			get { return pxParametersEditor.Manager; }
		}
		
		public Velrazo.Core.NGManagers.PxAlarmsManager AlarmsManager
		{
			get { return pxAlarmsEditor.Manager; }
		}
		
		public Velrazo.Core.NGManagers.PxIOStatusManager IOManager
		{
			get { return pxIOEditor.Manager; }
		}


		//
		// Public Methods
		// 

		public void Save()
		{
			// Records whether the path came from the dialog, so the editors are told about it only
			// after a successful save.
			bool pathChosen = false;
			if(string.IsNullOrEmpty(DefinitionsFileName))
			{
				SaveFileDialog saveDlg = new SaveFileDialog();
				if(saveDlg.ShowDialog()!=DialogResult.OK)
					return;

				// Only the field is set here; the child editors receive the chosen path
				// through the property once the definitions are saved.
				_definitionsFileName = saveDlg.FileName;
				pathChosen = true;
			}

			// A missing file is first created with a Target/Settings root holding empty
			// Parameters, IODatas and AlarmsData nodes, so each manager has its section to save
			// into.
			if(!File.Exists(DefinitionsFileName))
			{
				PxXmlOutput xml = new PxXmlOutput();
				xml
					.XmlDeclaration("1.0", "utf-16", "")

					.Node("Target")
						.Within()
						.Node("Settings")
							.Within()
							.Node("Parameters")
							.Node("IODatas")
							.Node("AlarmsData")
							.EndWithin()
						.EndWithin();

				xml.GetXmlDocument().Save(DefinitionsFileName);
			}

			// All three managers save into the same file, one after another.
			this.ParManager.SaveDefinitions(DefinitionsFileName);
			this.AlarmsManager.SaveDefinitions(DefinitionsFileName);
			this.IOManager.SaveDefinitions(DefinitionsFileName);

			// Assigning through the property hands the new path to every editor; the parameter
			// editor reloads the definitions it has just written.
			if(pathChosen)
				DefinitionsFileName = _definitionsFileName;
		}

		//////////////////////////////////////////////////////////////////////////////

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
			this.tcTarget = new System.Windows.Forms.TabControl();
			this.tpParamaters = new System.Windows.Forms.TabPage();
			this.pxParametersEditor = new Velrazo.NGManager.Parameters.PxParametersEditor();
			this.tpIO = new System.Windows.Forms.TabPage();
			this.pxIOEditor = new Velrazo.NGManager.IO.PxIOEditor();
			this.tpAlarms = new System.Windows.Forms.TabPage();
			this.pxAlarmsEditor = new Velrazo.NGManager.Alarms.PxAlarmsEditor();
			this.tcTarget.SuspendLayout();
			this.tpParamaters.SuspendLayout();
			this.tpIO.SuspendLayout();
			this.tpAlarms.SuspendLayout();
			this.SuspendLayout();
			// 
			// tcTarget
			// 
			this.tcTarget.Controls.Add(this.tpParamaters);
			this.tcTarget.Controls.Add(this.tpIO);
			this.tcTarget.Controls.Add(this.tpAlarms);
			this.tcTarget.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tcTarget.Location = new System.Drawing.Point(0, 0);
			this.tcTarget.Multiline = true;
			this.tcTarget.Name = "tcTarget";
			this.tcTarget.SelectedIndex = 0;
			this.tcTarget.Size = new System.Drawing.Size(599, 450);
			this.tcTarget.TabIndex = 1;
			// 
			// tpParamaters
			// 
			this.tpParamaters.Controls.Add(this.pxParametersEditor);
			this.tpParamaters.Location = new System.Drawing.Point(4, 22);
			this.tpParamaters.Name = "tpParamaters";
			this.tpParamaters.Padding = new System.Windows.Forms.Padding(3);
			this.tpParamaters.Size = new System.Drawing.Size(591, 424);
			this.tpParamaters.TabIndex = 0;
			this.tpParamaters.Text = "Parametri";
			this.tpParamaters.UseVisualStyleBackColor = true;
			// 
			// pxParametersEditor
			// 
			this.pxParametersEditor.DefinitionsFileName = "";
			this.pxParametersEditor.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pxParametersEditor.Location = new System.Drawing.Point(3, 3);
			this.pxParametersEditor.Name = "pxParametersEditor";
			this.pxParametersEditor.ParValuesFileName = "";
			this.pxParametersEditor.Size = new System.Drawing.Size(585, 418);
			this.pxParametersEditor.TabIndex = 0;
			// 
			// tpIO
			// 
			this.tpIO.Controls.Add(this.pxIOEditor);
			this.tpIO.Location = new System.Drawing.Point(4, 22);
			this.tpIO.Name = "tpIO";
			this.tpIO.Size = new System.Drawing.Size(591, 424);
			this.tpIO.TabIndex = 1;
			this.tpIO.Text = "IO";
			this.tpIO.UseVisualStyleBackColor = true;
			// 
			// pxIOEditor
			// 
			this.pxIOEditor.DefinitionsFileName = "";
			this.pxIOEditor.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pxIOEditor.Location = new System.Drawing.Point(0, 0);
			this.pxIOEditor.Name = "pxIOEditor";
			this.pxIOEditor.Size = new System.Drawing.Size(591, 424);
			this.pxIOEditor.TabIndex = 0;
			// 
			// tpAlarms
			// 
			this.tpAlarms.Controls.Add(this.pxAlarmsEditor);
			this.tpAlarms.Location = new System.Drawing.Point(4, 22);
			this.tpAlarms.Name = "tpAlarms";
			this.tpAlarms.Size = new System.Drawing.Size(591, 424);
			this.tpAlarms.TabIndex = 2;
			this.tpAlarms.Text = "Allarmi";
			this.tpAlarms.UseVisualStyleBackColor = true;
			// 
			// pxAlarmsEditor
			// 
			this.pxAlarmsEditor.DefinitionsFileName = "";
			this.pxAlarmsEditor.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pxAlarmsEditor.Location = new System.Drawing.Point(0, 0);
			this.pxAlarmsEditor.Name = "pxAlarmsEditor";
			this.pxAlarmsEditor.Size = new System.Drawing.Size(591, 424);
			this.pxAlarmsEditor.TabIndex = 1;
			// 
			// PxTargetEditor
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tcTarget);
			this.Name = "PxTargetEditor";
			this.Size = new System.Drawing.Size(599, 450);
			this.tcTarget.ResumeLayout(false);
			this.tpParamaters.ResumeLayout(false);
			this.tpIO.ResumeLayout(false);
			this.tpAlarms.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	}
}
