/*
 * Edits the master configuration. The repetitions group holds a use-default flag, a count, a time
 * in ms and PD-before-SAFEOP. The DC group holds an Auto flag, DC sync, autoset DC time and a
 * shift percent. The TAU value from the global settings is shown read-only.
 * UpdateDataToPageControls keeps Data in _cfg and fills the controls, and UpdatePageControlsToData
 * writes them back into that same object. UpdateEnableControls sets which fields can be edited
 * after each load and after each change to the two driving checkboxes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PxEtCatConfig.Editors
{
    public class MasterPage : PxPage
    {
        /// <summary>
        /// The object being edited, set on each load. It is null when Data is not a master
        /// configuration, and saving then returns false.
        /// </summary>
        private Velrazo.Ethercat.Custom.PxEthercatMasterCfgData _cfg = null;

        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private GroupBox groupBox1;
        private NumericUpDown nudRepetitionsNumber;
        private NumericUpDown nudRepetitionsTime;
        private CheckBox cbPDBefoereSafeOp;
        private Label label3;
        private Label label2;
        private CheckBox cbUseDefaultRepetitions;
        private GroupBox groupBox2;
        private CheckBox cbDCSync;
        private CheckBox cbAutoDCMode;
        private Label label4;
        private NumericUpDown nudShiftTime;
        private Label label5;
        private CheckBox cbAutosetDCTime;
        private Label lbTauVal;

        public MasterPage()
        {
            InitializeComponent();
        }

        protected override void UpdateDataToPageControls()
        {
            // TAU is refreshed on every load, even when Data is not a master configuration.
            this.lbTauVal.Text = PxEtCatSettings.Instance.TAU.ToString();

            _cfg = this.Data as Velrazo.Ethercat.Custom.PxEthercatMasterCfgData;

            if (_cfg == null)
            {
                // Without a master configuration the controls get fixed values: 10 repetitions, 10
                // ms, shift 0, and every flag off.
                cbUseDefaultRepetitions.Checked = false;
                nudRepetitionsNumber.Value = 10;
                nudRepetitionsTime.Value = 10;
                cbPDBefoereSafeOp.Checked = false;
                cbAutoDCMode.Checked = false;
                cbDCSync.Checked = false;
                cbAutosetDCTime.Checked = false;
                nudShiftTime.Value = 0;

                UpdateEnableControls();

                return;
            }

            cbUseDefaultRepetitions.Checked = _cfg.UseDefaultRepetitionsData;
            // NumericUpDown.Value throws when given a value outside 0 to 1000000, so a negative
            // stored value or one above that range makes the load fail here.
            nudRepetitionsNumber.Value = _cfg.NumRepetitions;
            nudRepetitionsTime.Value = _cfg.RepetitionTime;
            cbPDBefoereSafeOp.Checked = _cfg.PDBeforeSafeOp;
            cbAutoDCMode.Checked = _cfg.AutoDCSync;
            cbDCSync.Checked = _cfg.DCSyncEnabled;
            cbAutosetDCTime.Checked = _cfg.AutosetDCTime;
            nudShiftTime.Value = _cfg.ShiftTime;

            // Setting Checked raises CheckedChanged only when the value actually changes, so this
            // call keeps the enabled states right when it does not.
            UpdateEnableControls();
        }

        protected override bool UpdatePageControlsToData()
        {
            if (_cfg == null)
            {
                return false;
            }

            _cfg.UseDefaultRepetitionsData = cbUseDefaultRepetitions.Checked;
            // DecimalPlaces stays 0 and the maximum fits in int, so these casts lose nothing.
            _cfg.NumRepetitions = (int)nudRepetitionsNumber.Value;
            _cfg.RepetitionTime = (int)nudRepetitionsTime.Value;
            _cfg.PDBeforeSafeOp = cbPDBefoereSafeOp.Checked;
            _cfg.AutoDCSync = cbAutoDCMode.Checked;
            _cfg.DCSyncEnabled = cbDCSync.Checked;
            _cfg.AutosetDCTime = cbAutosetDCTime.Checked;
            _cfg.ShiftTime = (int)nudShiftTime.Value;

            return true;
        }

        /// <summary>
        /// Ticking "Use default" disables the count, time and PD-before-SAFEOP fields, and ticking
        /// "Auto" disables DC sync, autoset and shift time. Disabled fields are still written back
        /// on save.
        /// </summary>
        protected void UpdateEnableControls()
        {
            Boolean enable = cbUseDefaultRepetitions.Checked;

            nudRepetitionsNumber.Enabled = !enable;
            nudRepetitionsTime.Enabled = !enable;
            cbPDBefoereSafeOp.Enabled = !enable;

            enable = cbAutoDCMode.Checked;

            cbDCSync.Enabled = !enable;
            cbAutosetDCTime.Enabled = !enable;
            nudShiftTime.Enabled = !enable;
        }

        private void cbUseDefaultRepetitions_CheckedChanged(object sender, System.EventArgs e)
        {
            UpdateEnableControls();
        }

        private void cbAutoDCMode_CheckedChanged(object sender, System.EventArgs e)
        {
            UpdateEnableControls();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.groupBox1 = new GroupBox();
            this.nudRepetitionsNumber = new NumericUpDown();
            this.nudRepetitionsTime = new NumericUpDown();
            this.cbPDBefoereSafeOp = new CheckBox();
            this.label3 = new Label();
            this.label2 = new Label();
            this.cbUseDefaultRepetitions = new CheckBox();
            this.groupBox2 = new GroupBox();
            this.cbAutosetDCTime = new CheckBox();
            this.nudShiftTime = new NumericUpDown();
            this.label5 = new Label();
            this.cbDCSync = new CheckBox();
            this.cbAutoDCMode = new CheckBox();
            this.label4 = new Label();
            this.lbTauVal = new Label();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudRepetitionsNumber)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudRepetitionsTime)).BeginInit();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudShiftTime)).BeginInit();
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
            this.label1.Size = new Size(379, 23);
            this.label1.TabIndex = 1;
            this.label1.Text = "Master";
            this.label1.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox1.Controls.Add(this.nudRepetitionsNumber);
            this.groupBox1.Controls.Add(this.nudRepetitionsTime);
            this.groupBox1.Controls.Add(this.cbPDBefoereSafeOp);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.cbUseDefaultRepetitions);
            this.groupBox1.Location = new Point(3, 26);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(379, 168);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Ripetitions";
            // 
            // nudRepetitionsNumber
            // 
            this.nudRepetitionsNumber.Location = new Point(176, 52);
            this.nudRepetitionsNumber.Maximum = 1000000;
            this.nudRepetitionsNumber.Name = "nudRepetitionsNumber";
            this.nudRepetitionsNumber.Size = new Size(120, 20);
            this.nudRepetitionsNumber.TabIndex = 5;
            // 
            // nudRepetitionsTime
            // 
            this.nudRepetitionsTime.Location = new Point(176, 86);
            this.nudRepetitionsTime.Maximum = 1000000;
            this.nudRepetitionsTime.Name = "nudRepetitionsTime";
            this.nudRepetitionsTime.Size = new Size(120, 20);
            this.nudRepetitionsTime.TabIndex = 4;
            // 
            // cbPDBefoereSafeOp
            // 
            this.cbPDBefoereSafeOp.AutoSize = true;
            this.cbPDBefoereSafeOp.CheckAlign = ContentAlignment.MiddleRight;
            this.cbPDBefoereSafeOp.Location = new Point(71, 119);
            this.cbPDBefoereSafeOp.Name = "cbPDBefoereSafeOp";
            this.cbPDBefoereSafeOp.Size = new Size(119, 17);
            this.cbPDBefoereSafeOp.TabIndex = 3;
            this.cbPDBefoereSafeOp.Text = "PD before SAFEOP";
            this.cbPDBefoereSafeOp.UseVisualStyleBackColor = true;
            // 
            // label3
            // 
            this.label3.Location = new Point(6, 86);
            this.label3.Name = "label3";
            this.label3.Size = new Size(164, 20);
            this.label3.TabIndex = 2;
            this.label3.Text = "Repetitions time (ms)";
            this.label3.TextAlign = ContentAlignment.MiddleRight;
            // 
            // label2
            // 
            this.label2.Location = new Point(6, 52);
            this.label2.Name = "label2";
            this.label2.Size = new Size(164, 20);
            this.label2.TabIndex = 1;
            this.label2.Text = "Repetitions number";
            this.label2.TextAlign = ContentAlignment.MiddleRight;
            // 
            // cbUseDefaultRepetitions
            // 
            this.cbUseDefaultRepetitions.AutoSize = true;
            this.cbUseDefaultRepetitions.Location = new Point(19, 26);
            this.cbUseDefaultRepetitions.Name = "cbUseDefaultRepetitions";
            this.cbUseDefaultRepetitions.Size = new Size(80, 17);
            this.cbUseDefaultRepetitions.TabIndex = 0;
            this.cbUseDefaultRepetitions.Text = "Use default";
            this.cbUseDefaultRepetitions.UseVisualStyleBackColor = true;
            this.cbUseDefaultRepetitions.CheckedChanged += new System.EventHandler(this.cbUseDefaultRepetitions_CheckedChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.groupBox2.Controls.Add(this.lbTauVal);
            this.groupBox2.Controls.Add(this.cbAutosetDCTime);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.nudShiftTime);
            this.groupBox2.Controls.Add(this.label5);
            this.groupBox2.Controls.Add(this.cbDCSync);
            this.groupBox2.Controls.Add(this.cbAutoDCMode);
            this.groupBox2.Location = new Point(3, 200);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new Size(379, 210);
            this.groupBox2.TabIndex = 3;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "DC Mode";
            // 
            // cbAutosetDCTime
            // 
            this.cbAutosetDCTime.AutoSize = true;
            this.cbAutosetDCTime.CheckAlign = ContentAlignment.MiddleRight;
            this.cbAutosetDCTime.Location = new Point(88, 97);
            this.cbAutosetDCTime.Name = "cbAutosetDCTime";
            this.cbAutosetDCTime.Size = new Size(102, 17);
            this.cbAutosetDCTime.TabIndex = 7;
            this.cbAutosetDCTime.Text = "Autoset DC time";
            this.cbAutosetDCTime.UseVisualStyleBackColor = true;
            // 
            // nudShiftTime
            // 
            this.nudShiftTime.Location = new Point(176, 122);
            this.nudShiftTime.Maximum = 1000000;
            this.nudShiftTime.Name = "nudShiftTime";
            this.nudShiftTime.Size = new Size(120, 20);
            this.nudShiftTime.TabIndex = 6;
            // 
            // label5
            // 
            this.label5.Location = new Point(6, 122);
            this.label5.Name = "label5";
            this.label5.Size = new Size(164, 20);
            this.label5.TabIndex = 5;
            this.label5.Text = "Shift time (%)";
            this.label5.TextAlign = ContentAlignment.MiddleRight;
            // 
            // cbDCSync
            // 
            this.cbDCSync.AutoSize = true;
            this.cbDCSync.CheckAlign = ContentAlignment.MiddleRight;
            this.cbDCSync.Location = new Point(122, 69);
            this.cbDCSync.Name = "cbDCSync";
            this.cbDCSync.Size = new Size(68, 17);
            this.cbDCSync.TabIndex = 4;
            this.cbDCSync.Text = "DC Sync";
            this.cbDCSync.UseVisualStyleBackColor = true;
            // 
            // cbAutoDCMode
            // 
            this.cbAutoDCMode.AutoSize = true;
            this.cbAutoDCMode.Location = new Point(19, 20);
            this.cbAutoDCMode.Name = "cbAutoDCMode";
            this.cbAutoDCMode.Size = new Size(48, 17);
            this.cbAutoDCMode.TabIndex = 1;
            this.cbAutoDCMode.Text = "Auto";
            this.cbAutoDCMode.UseVisualStyleBackColor = true;
            this.cbAutoDCMode.CheckedChanged += new System.EventHandler(this.cbAutoDCMode_CheckedChanged);
            // 
            // label4
            // 
            this.label4.Location = new Point(88, 41);
            this.label4.Name = "label4";
            this.label4.Size = new Size(82, 20);
            this.label4.TabIndex = 6;
            this.label4.Text = "TAU value (ms)";
            this.label4.TextAlign = ContentAlignment.MiddleRight;
            // 
            // lbTauVal
            // 
            this.lbTauVal.BorderStyle = BorderStyle.FixedSingle;
            this.lbTauVal.Location = new Point(176, 41);
            this.lbTauVal.Name = "lbTauVal";
            this.lbTauVal.Size = new Size(82, 20);
            this.lbTauVal.TabIndex = 8;
            this.lbTauVal.TextAlign = ContentAlignment.MiddleRight;
            // 
            // MasterPage
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.label1);
            this.Name = "MasterPage";
            this.Size = new Size(385, 413);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudRepetitionsNumber)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudRepetitionsTime)).EndInit();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudShiftTime)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
