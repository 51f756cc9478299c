using System.Drawing;
namespace ValmeTix.Forms.Editors
{
    /// <summary>
    /// Закладка настроек IEC 61131-3
    /// </summary>
    partial class ValmeTixSettingsCtrl
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.RadioButton rbVTBEditor;
        private System.Windows.Forms.RadioButton rbLadderEditor;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.PropertyGrid pgSettings;

        /// <summary>
        /// Деструктор
        /// </summary>
        /// <param name="disposing">true, если управляемый ресурс должен быть удален; в противном случае - false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Ініцiалiзацыя графічных элементаў
        /// </summary>
        private void InitializeComponent()
        {
            this.rbVTBEditor = new System.Windows.Forms.RadioButton();
            this.rbLadderEditor = new System.Windows.Forms.RadioButton();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.pgSettings = new System.Windows.Forms.PropertyGrid();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();

            // 
            // rbVTBEditor
            // 
            this.rbVTBEditor.AutoSize = true;
            this.rbVTBEditor.Location = new Point(6, 19);
            this.rbVTBEditor.Name = "rbVTBEditor";
            this.rbVTBEditor.Size = new Size(46, 17);
            this.rbVTBEditor.TabIndex = 0;
            this.rbVTBEditor.TabStop = true;
            this.rbVTBEditor.Text = "VTB";
            this.rbVTBEditor.UseVisualStyleBackColor = true;
            this.rbVTBEditor.CheckedChanged += new System.EventHandler(this.rbVTBEditor_CheckedChanged);
            // 
            // rbLadderEditor
            // 
            this.rbLadderEditor.AutoSize = true;
            this.rbLadderEditor.Location = new Point(6, 42);
            this.rbLadderEditor.Name = "rbLadderEditor";
            this.rbLadderEditor.Size = new Size(58, 17);
            this.rbLadderEditor.TabIndex = 1;
            this.rbLadderEditor.TabStop = true;
            this.rbLadderEditor.Text = "Ladder";
            this.rbLadderEditor.UseVisualStyleBackColor = true;
            this.rbLadderEditor.CheckedChanged += new System.EventHandler(this.rbLadderEditor_CheckedChanged);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)));
            this.groupBox1.Controls.Add(this.rbVTBEditor);
            this.groupBox1.Controls.Add(this.rbLadderEditor);
            this.groupBox1.Location = new System.Drawing.Point(3, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(83, 411);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Editors";
            // 
            // pgSettings
            // 
            this.pgSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pgSettings.Location = new System.Drawing.Point(92, 3);
            this.pgSettings.Name = "pgSettings";
            this.pgSettings.Size = new System.Drawing.Size(387, 411);
            this.pgSettings.TabIndex = 3;
            // 
            // ValmeTixSettingsCtrl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.pgSettings);
            this.Controls.Add(this.groupBox1);
            this.Name = "ValmeTixSettingsCtrl";
            this.Size = new System.Drawing.Size(482, 417);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

    }
}
