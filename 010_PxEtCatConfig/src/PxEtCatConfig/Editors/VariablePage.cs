/*
 * A property page for a process variable held in the inherited Data. UpdateDataToPageControls
 * fills the name box and three read-only labels. UpdatePageControlsToData writes only the name
 * back and returns whether Data was a VariableCs.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PxEtCatConfig.Editors
{
    /// <summary>
    /// Edits the name of one process variable; type, bit size and bit offset are only shown.
    /// After the change is applied, MainCtrl.UpdateNodeData refreshes the tree node.
    /// </summary>
    public class VariablePage : PxPage
    {
        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private ObjectNameEditor tbName;
        private Label lbDataType;
        private Label lbBitSize;
        private Label lbBitOffs;

        public VariablePage()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Data that is null or not a variable leaves the controls as they were.
        /// </summary>
        protected override void UpdateDataToPageControls()
        {
            VariableCs var = this.Data as VariableCs;
            if (var == null)
            {
                return;
            }

            tbName.Text = var.Name;
            // Each label shows a fixed prefix and the value as text; a BitSize of 16, for example,
            // shows as "BitSize = 16".
            lbDataType.Text = "DataType = " + var.DataType;
            lbBitSize.Text = "BitSize = " + var.BitSize;
            lbBitOffs.Text = "BitOffs = " + var.BitOffs;
        }

        /// <summary>
        /// Copies the edited name into the variable; names are checked by MainCtrl at save.
        /// </summary>
        protected override bool UpdatePageControlsToData()
        {
            VariableCs var = this.Data as VariableCs;
            if (var == null)
            {
                // False tells the caller that nothing was written, because Data was null or of
                // another type.
                return false;
            }

            // The text is copied as typed, an empty name included; this method does no check.
            var.Name = tbName.Text;
            return true;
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
        /// label2 is only a local variable; once it is added to Controls, the page holds it.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.tbName = new ObjectNameEditor();
            this.lbDataType = new Label();
            this.lbBitSize = new Label();
            this.lbBitOffs = new Label();
            Label label2 = new Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.label1.BackColor = Color.Navy;
            this.label1.BorderStyle = BorderStyle.FixedSingle;
            this.label1.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Bold, GraphicsUnit.Point, 0);
            this.label1.ForeColor = Color.White;
            this.label1.Location = new Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(355, 23);
            this.label1.Text = "Variable";
            this.label1.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // label2, tbName
            // 
            label2.AutoSize = true;
            label2.Location = new Point(3, 30);
            label2.Text = "Name";
            this.tbName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.tbName.Location = new Point(3, 46);
            this.tbName.Name = "tbName";
            this.tbName.Size = new Size(355, 20);
            this.tbName.TabIndex = 0;
            // 
            // lbDataType, lbBitSize, lbBitOffs
            // 
            this.lbDataType.AutoSize = true;
            this.lbDataType.Location = new Point(3, 80);
            this.lbBitSize.AutoSize = true;
            this.lbBitSize.Location = new Point(3, 100);
            this.lbBitOffs.AutoSize = true;
            this.lbBitOffs.Location = new Point(3, 120);
            // 
            // VariablePage
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.lbBitOffs);
            this.Controls.Add(this.lbBitSize);
            this.Controls.Add(this.lbDataType);
            this.Controls.Add(this.tbName);
            this.Controls.Add(label2);
            this.Controls.Add(this.label1);
            this.Name = "VariablePage";
            this.Size = new Size(361, 453);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
