namespace Velrazo.Plugins
{
	partial class PxPluginsManagerForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnOk = new System.Windows.Forms.Button();
			this.lbPlugins = new System.Windows.Forms.ListBox();
			this.rtbData = new System.Windows.Forms.RichTextBox();
			this.SuspendLayout();
			// 
			// btnOk
			// 
			this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(598, 235);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(88, 39);
			this.btnOk.TabIndex = 0;
			this.btnOk.Text = "Ok";
			this.btnOk.UseVisualStyleBackColor = true;
			// 
			// lbPlugins
			// 
			this.lbPlugins.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
			this.lbPlugins.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lbPlugins.FormattingEnabled = true;
			this.lbPlugins.IntegralHeight = false;
			this.lbPlugins.ItemHeight = 16;
			this.lbPlugins.Location = new System.Drawing.Point(12, 12);
			this.lbPlugins.Name = "lbPlugins";
			this.lbPlugins.Size = new System.Drawing.Size(175, 217);
			this.lbPlugins.TabIndex = 1;
			this.lbPlugins.SelectedIndexChanged += new System.EventHandler(this.lbPlugins_SelectedIndexChanged);
			// 
			// rtbData
			// 
			this.rtbData.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.rtbData.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.rtbData.Location = new System.Drawing.Point(193, 12);
			this.rtbData.Name = "rtbData";
			this.rtbData.Size = new System.Drawing.Size(493, 217);
			this.rtbData.TabIndex = 2;
			this.rtbData.Text = "";
			this.rtbData.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.rtbData_LinkClicked);
			// 
			// PxPluginsManagerForm
			// 
			this.AcceptButton = this.btnOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(698, 286);
			this.Controls.Add(this.rtbData);
			this.Controls.Add(this.lbPlugins);
			this.Controls.Add(this.btnOk);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PluginsManagerForm";
			this.ShowIcon = false;
			this.Text = "Plugins manager";
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.ListBox lbPlugins;
		private System.Windows.Forms.RichTextBox rtbData;
	}
}
