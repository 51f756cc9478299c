/*
 * Modal dialog that edits a coil's name and type. Assigning Coil fills the name box and checks the
 * radio button for the coil's type. A close with OK is refused while the name box is empty; after
 * an OK close the name and the checked type are written back to the coil, while Cancel leaves it
 * untouched. The "..." button asks Provider for a variable and copies that variable's name into
 * the box.
 */
using System;
using System.Windows.Forms;

using ValmeTix.Editors;
using ValmeTix.Data.Graphic.LD;

namespace ValmeTix.Forms.Editors.Graphic.LD
{
    public class ValmeTixLDCoilPropForm : Form
    {
        /// <summary>
        /// Set through Coil, which also loads the controls.
        /// </summary>
        protected ValmeTixLDCoil _coil;

        private System.ComponentModel.IContainer components;
        private Button btnCancel;
        private Button btnOk;
        private Label label1;
        private TextBox tbName;
        private Button btnSelect;
        private GroupBox groupBox1;
        private RadioButton rbNegative;
        private RadioButton rbPositive;
        private RadioButton rbNegate;
        private RadioButton rbNormal;
        private Velrazo.Globalization.LocaleMng localeMng;
        private RadioButton rbReset;
        private RadioButton rbSet;

        public ValmeTixLDCoilPropForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Optional; when null the select button does nothing.
        /// </summary>
        public IValmeTixDataProvider Provider { get; set; }

        public ValmeTixLDCoil Coil
        {
            get { return _coil; }
            set
            {
                _coil = value;
                // The controls already exist here, because the constructor runs
                // InitializeComponent first.
                UpdateValues();
            }
        }

        /// <summary>
        /// A null coil leaves the controls as they are.
        /// </summary>
        protected void UpdateValues()
        {
            if (_coil == null)
                return;

            tbName.Text = _coil.Name;

            switch (_coil.CoilType)
            {
                case CoilType.Negate: rbNegate.Checked = true; break;
                case CoilType.Positive: rbPositive.Checked = true; break;
                case CoilType.Negative: rbNegative.Checked = true; break;
                case CoilType.Set: rbSet.Checked = true; break;
                case CoilType.Reset: rbReset.Checked = true; break;
                // Normal and any unlisted type check Normal. The Positive and Negative buttons are
                // hidden in the layout, so those types show no visible choice, but they are kept
                // on OK.
                default: rbNormal.Checked = true; break;
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // An OK close with an empty name is cancelled and the dialog stays open; returning
            // early also skips base, so FormClosing subscribers are not notified.
            if (DialogResult == DialogResult.OK)
            {
                if (String.IsNullOrEmpty(tbName.Text))
                {
                    e.Cancel = true;
                    return;
                }
            }

            base.OnFormClosing(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The radio buttons share one group box, so at most one assignment below applies; if
            // none is checked, the coil type is left unchanged.
            if (DialogResult == DialogResult.OK && Coil != null)
            {
                Coil.Name = tbName.Text;

                if (rbNormal.Checked)
                    Coil.CoilType = CoilType.Normal;

                if (rbNegate.Checked)
                    Coil.CoilType = CoilType.Negate;

                if (rbPositive.Checked)
                    Coil.CoilType = CoilType.Positive;

                if (rbNegative.Checked)
                    Coil.CoilType = CoilType.Negative;

                if (rbSet.Checked)
                    Coil.CoilType = CoilType.Set;

                if (rbReset.Checked)
                    Coil.CoilType = CoilType.Reset;
            }

            base.OnFormClosed(e);
        }

        private void btnSelect_Click(object sender, EventArgs e)
        {
            if (Provider == null)
                return;

            // A null selection, such as when the user cancels the chooser, leaves the name box
            // unchanged.
            object sel = Provider.SelectVariable();

            if (sel == null)
                return;

            tbName.Text = Provider.GetVariableName(sel);

        }

        #region form

        
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The buttons' DialogResult values, together with AcceptButton and CancelButton, make
        /// Enter and Escape close with OK and Cancel, which OnFormClosing and OnFormClosed then
        /// read.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.tbName = new System.Windows.Forms.TextBox();
            this.btnSelect = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.rbReset = new System.Windows.Forms.RadioButton();
            this.rbSet = new System.Windows.Forms.RadioButton();
            this.rbNegative = new System.Windows.Forms.RadioButton();
            this.rbPositive = new System.Windows.Forms.RadioButton();
            this.rbNegate = new System.Windows.Forms.RadioButton();
            this.rbNormal = new System.Windows.Forms.RadioButton();
            this.localeMng = new Velrazo.Globalization.LocaleMng();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(197, 189);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 10;
            this.btnCancel.Text = "@_Annulla";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(116, 189);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 9;
            this.btnOk.Text = "@_Ok";
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(260, 17);
            this.label1.TabIndex = 2;
            this.label1.Text = "@_Nome";
            // 
            // tbName
            // 
            this.tbName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tbName.Location = new System.Drawing.Point(12, 29);
            this.tbName.Name = "tbName";
            this.tbName.Size = new System.Drawing.Size(227, 20);
            this.tbName.TabIndex = 0;
            // 
            // btnSelect
            // 
            this.btnSelect.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSelect.Location = new System.Drawing.Point(245, 29);
            this.btnSelect.Name = "btnSelect";
            this.btnSelect.Size = new System.Drawing.Size(27, 20);
            this.btnSelect.TabIndex = 1;
            this.btnSelect.Text = "...";
            this.btnSelect.UseVisualStyleBackColor = true;
            this.btnSelect.Click += new System.EventHandler(this.btnSelect_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.Controls.Add(this.rbReset);
            this.groupBox1.Controls.Add(this.rbSet);
            this.groupBox1.Controls.Add(this.rbNegative);
            this.groupBox1.Controls.Add(this.rbPositive);
            this.groupBox1.Controls.Add(this.rbNegate);
            this.groupBox1.Controls.Add(this.rbNormal);
            this.groupBox1.Location = new System.Drawing.Point(12, 55);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(260, 128);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "@_Tipo";
            // 
            // rbReset
            // 
            this.rbReset.AutoSize = true;
            this.rbReset.Location = new System.Drawing.Point(26, 97);
            this.rbReset.Name = "rbReset";
            this.rbReset.Size = new System.Drawing.Size(87, 17);
            this.rbReset.TabIndex = 6;
            this.rbReset.TabStop = true;
            this.rbReset.Text = "@_Reset (R)";
            this.rbReset.UseVisualStyleBackColor = true;
            // 
            // rbSet
            // 
            this.rbSet.AutoSize = true;
            this.rbSet.Location = new System.Drawing.Point(26, 74);
            this.rbSet.Name = "rbSet";
            this.rbSet.Size = new System.Drawing.Size(74, 17);
            this.rbSet.TabIndex = 5;
            this.rbSet.TabStop = true;
            this.rbSet.Text = "@_Set (S)";
            this.rbSet.UseVisualStyleBackColor = true;
            // 
            // rbNegative
            // 
            this.rbNegative.AutoSize = true;
            this.rbNegative.Location = new System.Drawing.Point(144, 51);
            this.rbNegative.Name = "rbNegative";
            this.rbNegative.Size = new System.Drawing.Size(102, 17);
            this.rbNegative.TabIndex = 8;
            this.rbNegative.TabStop = true;
            this.rbNegative.Text = "@_Negativo (N)";
            this.rbNegative.UseVisualStyleBackColor = true;
            this.rbNegative.Visible = false;
            // 
            // rbPositive
            // 
            this.rbPositive.AutoSize = true;
            this.rbPositive.Location = new System.Drawing.Point(144, 28);
            this.rbPositive.Name = "rbPositive";
            this.rbPositive.Size = new System.Drawing.Size(95, 17);
            this.rbPositive.TabIndex = 7;
            this.rbPositive.TabStop = true;
            this.rbPositive.Text = "@_Positivo (P)";
            this.rbPositive.UseVisualStyleBackColor = true;
            this.rbPositive.Visible = false;
            // 
            // rbNegate
            // 
            this.rbNegate.AutoSize = true;
            this.rbNegate.Location = new System.Drawing.Point(26, 51);
            this.rbNegate.Name = "rbNegate";
            this.rbNegate.Size = new System.Drawing.Size(91, 17);
            this.rbNegate.TabIndex = 4;
            this.rbNegate.TabStop = true;
            this.rbNegate.Text = "@_Negato (/)";
            this.rbNegate.UseVisualStyleBackColor = true;
            // 
            // rbNormal
            // 
            this.rbNormal.AutoSize = true;
            this.rbNormal.Location = new System.Drawing.Point(26, 28);
            this.rbNormal.Name = "rbNormal";
            this.rbNormal.Size = new System.Drawing.Size(90, 17);
            this.rbNormal.TabIndex = 3;
            this.rbNormal.TabStop = true;
            this.rbNormal.Text = "@_Normale( )";
            this.rbNormal.UseVisualStyleBackColor = true;
            // 
            // localeMng
            // 
            this.localeMng.Form = this;
            // 
            // ValmeTixLDCoilPropForm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(284, 224);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.btnSelect);
            this.Controls.Add(this.tbName);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ValmeTixLDCoilPropForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "@_Proprietà coil";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion



    }
}
