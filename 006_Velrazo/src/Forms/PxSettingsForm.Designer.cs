namespace Velrazo.Forms
{
    partial class PxSettingsForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PxSettingsForm));
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.pxPageSelector = new Velrazo.NGManager.OperatorPanel.PxPageSelector();
            this.pxPager = new Velrazo.NGManager.OperatorPanel.PxPager();
            this.localeMng = new Velrazo.Globalization.LocaleMng();
            this.SuspendLayout();
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(401, 376);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "@_Ok";
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(482, 376);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "@_Annulla";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // pxPageSelector
            // 
            this.pxPageSelector.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.pxPageSelector.BackColor = System.Drawing.Color.White;
            this.pxPageSelector.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pxPageSelector.ImageList = null;
            this.pxPageSelector.Location = new System.Drawing.Point(12, 12);
            this.pxPageSelector.MaxItemHeight = 40;
            this.pxPageSelector.Name = "pxPageSelector";
            this.pxPageSelector.Pager = null;
            this.pxPageSelector.SelectedIndex = -1;
            this.pxPageSelector.SelectedItem = null;
            this.pxPageSelector.Size = new System.Drawing.Size(170, 358);
            this.pxPageSelector.TabIndex = 4;
            // 
            // pxPager
            // 
            this.pxPager.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.pxPager.BackColor = System.Drawing.Color.Transparent;
            this.pxPager.CurrentPage = null;
            this.pxPager.DataManager = null;
            this.pxPager.Location = new System.Drawing.Point(188, 12);
            this.pxPager.Name = "pxPager";
            this.pxPager.Size = new System.Drawing.Size(369, 358);
            this.pxPager.TabIndex = 1;
            // 
            // localeMng
            // 
            this.localeMng.Form = this;
            // 
            // SettingsForm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(569, 411);
            this.Controls.Add(this.pxPageSelector);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.pxPager);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SettingsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "@_Impostazioni";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        private Velrazo.NGManager.OperatorPanel.PxPageSelector pxPageSelector;
        private Velrazo.NGManager.OperatorPanel.PxPager pxPager;
        private Velrazo.Globalization.LocaleMng localeMng;
    }
}
