/*
 * Modal dialog for typing a variable name. It shows the given text with any "Name = " prefix
 * removed and filters keystrokes in the box, and the caller reads NomeVar after the OK or Cancel
 * button closes it.
 */
using System;
using System.Windows.Forms;


namespace PxEtCatConfig
{
	public class EditVar :  Form
	{
    		private System.ComponentModel.IContainer components;
    		private TextBox TxtVar;
    		private Label label1;
    		private Button BtnOk;
    		private Button BtnCancel;

        public EditVar ( string Def)
		{
            this.InitializeComponent();
            TxtVar.Text = Def.Replace("Name = ","");
		}
		private void BtnOk_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void BtnCancel_Click(object sender, EventArgs e)
		{
			Close();
		}
		public	string	NomeVar		{get{return	TxtVar.Text;}}

		/// <summary>
		/// Codes 48 to 57, 189, and 190 without Shift pass. 190 with Shift, 106, 107, 109, 111 and
		/// anything above 122 are swallowed. Every other code, such as letters, falls through
		/// unchanged.
		/// </summary>
		private void TxtVar_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyValue == 190 && e.Shift == true)
			{
				e.SuppressKeyPress = true;
				return;
			}
			if (e.KeyValue == 190 || e.KeyValue == 189)
			{		
				return;
			}
			if (e.KeyValue > 47 && e.KeyValue < 58)
			{		
				return;
			}
			if (e.KeyValue > 122)
			{
				e.SuppressKeyPress = true;
				return;
			}				
			if (e.KeyValue == 106 || e.KeyValue == 107 || e.KeyValue == 109 || e.KeyValue == 111)
			{
				e.SuppressKeyPress = true;
				return;
			}
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.TxtVar = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.BtnCancel = new System.Windows.Forms.Button();
            this.BtnOk = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // TxtVar
            // 
            this.TxtVar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.TxtVar.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TxtVar.Location = new System.Drawing.Point(12, 34);
            this.TxtVar.Name = "TxtVar";
            this.TxtVar.Size = new System.Drawing.Size(439, 22);
            this.TxtVar.TabIndex = 0;
            this.TxtVar.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TxtVar_KeyDown);
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label1.Location = new System.Drawing.Point(12, 15);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(439, 16);
            this.label1.TabIndex = 1;
            this.label1.Text = "Insert Variable Name";
            // 
            // BtnCancel
            // 
            this.BtnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.BtnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.BtnCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.BtnCancel.Location = new System.Drawing.Point(371, 72);
            this.BtnCancel.Name = "BtnCancel";
            this.BtnCancel.Size = new System.Drawing.Size(80, 25);
            this.BtnCancel.TabIndex = 1;
            this.BtnCancel.Text = "Cancel";
            this.BtnCancel.UseVisualStyleBackColor = true;
            this.BtnCancel.Click += new System.EventHandler(this.BtnCancel_Click);
            // 
            // BtnOk
            // 
            this.BtnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.BtnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.BtnOk.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.BtnOk.Location = new System.Drawing.Point(285, 72);
            this.BtnOk.Name = "BtnOk";
            this.BtnOk.Size = new System.Drawing.Size(80, 25);
            this.BtnOk.TabIndex = 2;
            this.BtnOk.Text = "OK";
            this.BtnOk.UseVisualStyleBackColor = true;
            this.BtnOk.Click += new System.EventHandler(this.BtnOk_Click);
            // 
            // EditVar
            // 
            this.AcceptButton = this.BtnOk;
            this.AutoScaleMode = AutoScaleMode.None;
            this.CancelButton = this.BtnCancel;
            this.ClientSize = new System.Drawing.Size(463, 109);
            this.ControlBox = false;
            this.Controls.Add(this.BtnCancel);
            this.Controls.Add(this.BtnOk);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.TxtVar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditVar";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Variable Edit";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
	}
}
