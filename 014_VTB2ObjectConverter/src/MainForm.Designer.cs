namespace VTB2ObjectConverter
{
	partial class MainForm
	{
		/// <summary>
		/// Designer variable used to keep track of non-visual components.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		
		/// <summary>
		/// Disposes resources used by the form.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnVTBObjectSourceFolder = new System.Windows.Forms.Button();
			this.tbVTBObjectSourceFolder = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.btnVTBObjectDestinationFolder = new System.Windows.Forms.Button();
			this.tbVTBObjectDestinationFolder = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.btnConvert = new System.Windows.Forms.Button();
			this.tbCopyTask = new System.Windows.Forms.RichTextBox();
			this.pbCopyTask = new System.Windows.Forms.ProgressBar();
			this.tvSourceObjects = new System.Windows.Forms.TreeView();
			this.btnVTBObjectImagesSourceFolder = new System.Windows.Forms.Button();
			this.tbVTBObjectImagesSourceFolder = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.cbNoCreateObjectFolder = new System.Windows.Forms.CheckBox();
			this.label5 = new System.Windows.Forms.Label();
			this.cbTargetVersion = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// btnVTBObjectSourceFolder
			// 
			this.btnVTBObjectSourceFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnVTBObjectSourceFolder.Location = new System.Drawing.Point(574, 26);
			this.btnVTBObjectSourceFolder.Name = "btnVTBObjectSourceFolder";
			this.btnVTBObjectSourceFolder.Size = new System.Drawing.Size(35, 24);
			this.btnVTBObjectSourceFolder.TabIndex = 5;
			this.btnVTBObjectSourceFolder.Text = "...";
			this.btnVTBObjectSourceFolder.UseVisualStyleBackColor = true;
			this.btnVTBObjectSourceFolder.Click += new System.EventHandler(this.btnVTBObjectSourceFolder_Click);
			// 
			// tbVTBObjectSourceFolder
			// 
			this.tbVTBObjectSourceFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
									| System.Windows.Forms.AnchorStyles.Right)));
			this.tbVTBObjectSourceFolder.Location = new System.Drawing.Point(15, 29);
			this.tbVTBObjectSourceFolder.Name = "tbVTBObjectSourceFolder";
			this.tbVTBObjectSourceFolder.Size = new System.Drawing.Size(553, 20);
			this.tbVTBObjectSourceFolder.TabIndex = 4;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(12, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(157, 17);
			this.label1.TabIndex = 3;
			this.label1.Text = "Cartella oggetti sorgente";
			// 
			// btnVTBObjectDestinationFolder
			// 
			this.btnVTBObjectDestinationFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnVTBObjectDestinationFolder.Location = new System.Drawing.Point(574, 112);
			this.btnVTBObjectDestinationFolder.Name = "btnVTBObjectDestinationFolder";
			this.btnVTBObjectDestinationFolder.Size = new System.Drawing.Size(35, 24);
			this.btnVTBObjectDestinationFolder.TabIndex = 8;
			this.btnVTBObjectDestinationFolder.Text = "...";
			this.btnVTBObjectDestinationFolder.UseVisualStyleBackColor = true;
			this.btnVTBObjectDestinationFolder.Click += new System.EventHandler(this.btnVTBObjectDestinationFolder_Click);
			// 
			// tbVTBObjectDestinationFolder
			// 
			this.tbVTBObjectDestinationFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
									| System.Windows.Forms.AnchorStyles.Right)));
			this.tbVTBObjectDestinationFolder.Location = new System.Drawing.Point(15, 115);
			this.tbVTBObjectDestinationFolder.Name = "tbVTBObjectDestinationFolder";
			this.tbVTBObjectDestinationFolder.Size = new System.Drawing.Size(553, 20);
			this.tbVTBObjectDestinationFolder.TabIndex = 7;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(12, 95);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(157, 17);
			this.label2.TabIndex = 6;
			this.label2.Text = "Cartella oggetti destinazione";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(12, 179);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(157, 17);
			this.label3.TabIndex = 9;
			this.label3.Text = "Oggetti trovati";
			// 
			// btnConvert
			// 
			this.btnConvert.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnConvert.Location = new System.Drawing.Point(500, 173);
			this.btnConvert.Name = "btnConvert";
			this.btnConvert.Size = new System.Drawing.Size(109, 24);
			this.btnConvert.TabIndex = 11;
			this.btnConvert.Text = "Converti";
			this.btnConvert.UseVisualStyleBackColor = true;
			this.btnConvert.Click += new System.EventHandler(this.btnConvert_Click);
			// 
			// tbCopyTask
			// 
			this.tbCopyTask.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
									| System.Windows.Forms.AnchorStyles.Left) 
									| System.Windows.Forms.AnchorStyles.Right)));
			this.tbCopyTask.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tbCopyTask.Location = new System.Drawing.Point(275, 203);
			this.tbCopyTask.Name = "tbCopyTask";
			this.tbCopyTask.ReadOnly = true;
			this.tbCopyTask.Size = new System.Drawing.Size(334, 265);
			this.tbCopyTask.TabIndex = 13;
			this.tbCopyTask.Text = "";
			// 
			// pbCopyTask
			// 
			this.pbCopyTask.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
									| System.Windows.Forms.AnchorStyles.Right)));
			this.pbCopyTask.Location = new System.Drawing.Point(15, 474);
			this.pbCopyTask.Name = "pbCopyTask";
			this.pbCopyTask.Size = new System.Drawing.Size(594, 13);
			this.pbCopyTask.TabIndex = 17;
			// 
			// tvSourceObjects
			// 
			this.tvSourceObjects.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
									| System.Windows.Forms.AnchorStyles.Left)));
			this.tvSourceObjects.CheckBoxes = true;
			this.tvSourceObjects.FullRowSelect = true;
			this.tvSourceObjects.Location = new System.Drawing.Point(15, 203);
			this.tvSourceObjects.Name = "tvSourceObjects";
			this.tvSourceObjects.Size = new System.Drawing.Size(254, 265);
			this.tvSourceObjects.TabIndex = 18;
			this.tvSourceObjects.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.tvSourceObjects_AfterCheck);
			// 
			// btnVTBObjectImagesSourceFolder
			// 
			this.btnVTBObjectImagesSourceFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnVTBObjectImagesSourceFolder.Location = new System.Drawing.Point(574, 69);
			this.btnVTBObjectImagesSourceFolder.Name = "btnVTBObjectImagesSourceFolder";
			this.btnVTBObjectImagesSourceFolder.Size = new System.Drawing.Size(35, 24);
			this.btnVTBObjectImagesSourceFolder.TabIndex = 21;
			this.btnVTBObjectImagesSourceFolder.Text = "...";
			this.btnVTBObjectImagesSourceFolder.UseVisualStyleBackColor = true;
			this.btnVTBObjectImagesSourceFolder.Click += new System.EventHandler(this.btnVTBObjectImagesSourceFolder_Click);
			// 
			// tbVTBObjectImagesSourceFolder
			// 
			this.tbVTBObjectImagesSourceFolder.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
									| System.Windows.Forms.AnchorStyles.Right)));
			this.tbVTBObjectImagesSourceFolder.Location = new System.Drawing.Point(15, 72);
			this.tbVTBObjectImagesSourceFolder.Name = "tbVTBObjectImagesSourceFolder";
			this.tbVTBObjectImagesSourceFolder.Size = new System.Drawing.Size(553, 20);
			this.tbVTBObjectImagesSourceFolder.TabIndex = 20;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(12, 52);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(157, 17);
			this.label4.TabIndex = 19;
			this.label4.Text = "Cartella immagini oggetti";
			// 
			// cbNoCreateObjectFolder
			// 
			this.cbNoCreateObjectFolder.Location = new System.Drawing.Point(15, 141);
			this.cbNoCreateObjectFolder.Name = "cbNoCreateObjectFolder";
			this.cbNoCreateObjectFolder.Size = new System.Drawing.Size(192, 24);
			this.cbNoCreateObjectFolder.TabIndex = 22;
			this.cbNoCreateObjectFolder.Text = "Non creare le cartelle degli oggetti";
			this.cbNoCreateObjectFolder.UseVisualStyleBackColor = true;
			this.cbNoCreateObjectFolder.CheckedChanged += new System.EventHandler(this.cbNoCreateObjectFolder_CheckedChanged);
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(311, 146);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(257, 17);
			this.label5.TabIndex = 23;
			this.label5.Text = "Versione target dell\'oggetto da convertire";
			// 
			// cbTargetVersion
			// 
			this.cbTargetVersion.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbTargetVersion.FormattingEnabled = true;
			this.cbTargetVersion.Items.AddRange(new object[] {
									"1",
									"2"});
			this.cbTargetVersion.Location = new System.Drawing.Point(236, 143);
			this.cbTargetVersion.Name = "cbTargetVersion";
			this.cbTargetVersion.Size = new System.Drawing.Size(69, 21);
			this.cbTargetVersion.TabIndex = 24;
			this.cbTargetVersion.SelectedIndexChanged += new System.EventHandler(this.cbTargetVersion_SelectedIndexChanged);
			// 
			// MainForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(626, 499);
			this.Controls.Add(this.cbTargetVersion);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.cbNoCreateObjectFolder);
			this.Controls.Add(this.btnVTBObjectImagesSourceFolder);
			this.Controls.Add(this.tbVTBObjectImagesSourceFolder);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.tvSourceObjects);
			this.Controls.Add(this.pbCopyTask);
			this.Controls.Add(this.tbCopyTask);
			this.Controls.Add(this.btnConvert);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.btnVTBObjectDestinationFolder);
			this.Controls.Add(this.tbVTBObjectDestinationFolder);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.btnVTBObjectSourceFolder);
			this.Controls.Add(this.tbVTBObjectSourceFolder);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MainForm";
			this.Text = "VTB2ObjectConverter";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		private System.Windows.Forms.ComboBox cbTargetVersion;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.CheckBox cbNoCreateObjectFolder;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox tbVTBObjectImagesSourceFolder;
		private System.Windows.Forms.Button btnVTBObjectImagesSourceFolder;
		private System.Windows.Forms.TreeView tvSourceObjects;
		private System.Windows.Forms.ProgressBar pbCopyTask;
		private System.Windows.Forms.RichTextBox tbCopyTask;
		private System.Windows.Forms.Button btnConvert;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox tbVTBObjectDestinationFolder;
		private System.Windows.Forms.Button btnVTBObjectDestinationFolder;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox tbVTBObjectSourceFolder;
		private System.Windows.Forms.Button btnVTBObjectSourceFolder;
	}
}
