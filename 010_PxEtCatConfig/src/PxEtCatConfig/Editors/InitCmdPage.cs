/*
 * Shows one init command. The Transitions group has one checkbox per transition code, such as IP
 * or SO. Hex editors hold the index, subindex and data, and a text box holds the comment. The
 * constructor indexes the group's checkboxes by caption, and UpdateDataToPageControls uses that
 * index to tick each transition listed in Data. UpdatePageControlsToData copies nothing back.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Velrazo.Ethercat.Custom;

namespace PxEtCatConfig.Editors
{
    public class InitCmdPage : PxPage
    {
        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private GroupBox gbTransitions;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.CheckBox checkBox4;
        private System.Windows.Forms.CheckBox checkBox3;
        private System.Windows.Forms.CheckBox checkBox2;
        private System.Windows.Forms.CheckBox checkBox5;
        private System.Windows.Forms.CheckBox checkBox14;
        private System.Windows.Forms.CheckBox checkBox13;
        private System.Windows.Forms.CheckBox checkBox12;
        private System.Windows.Forms.CheckBox checkBox11;
        private System.Windows.Forms.CheckBox checkBox10;
        private System.Windows.Forms.CheckBox checkBox9;
        private System.Windows.Forms.CheckBox checkBox8;
        private System.Windows.Forms.CheckBox checkBox7;
        private System.Windows.Forms.CheckBox checkBox6;
        private HexValueEditor hexData;
        private HexValueEditor hexIndex;
        private HexValueEditor hexSubIndex;
        private Label label2;
        private Label label3;
        private Label label4;
        private Label label5;
        private TextBox tbComment;

        /// <summary>
        /// Maps each checkbox caption to its checkbox and is filled once in the constructor.
        /// Captions in the group must stay unique, or Add throws on the duplicate.
        /// </summary>
        Dictionary<String, System.Windows.Forms.CheckBox> _transitionChecks = new System.Collections.Generic.Dictionary<string, System.Windows.Forms.CheckBox>();

        public InitCmdPage()
            : base()
        {
            InitializeComponent();

            // This must run after InitializeComponent, because the checkboxes exist only from then
            // on. Controls in the group that are not checkboxes are skipped.
            foreach (System.Windows.Forms.Control ctrl in gbTransitions.Controls)
            {
                if (ctrl is System.Windows.Forms.CheckBox)
                {
                    System.Windows.Forms.CheckBox chk = ctrl as System.Windows.Forms.CheckBox;

                    _transitionChecks.Add(chk.Text, chk);
                }
            }
        }

        /// <summary>
        /// When Data is null, or is neither InitCmdS nor InitCmd, the method returns early and the
        /// controls keep whatever the previously shown item left in them.
        /// </summary>
        protected override void UpdateDataToPageControls()
        {
            if (this.Data == null)
            {
                return;
            }

            // Mailbox commands (InitCmdS) carry an SDO index; master and slave commands (InitCmd)
            // carry none, so their index fields stay empty.
            InitCmdS initCmd = this.Data as InitCmdS;
            InitCmd cmd = this.Data as InitCmd;
            if (initCmd != null || cmd != null)
            {
                // Every box is cleared first so that ticks from the previously shown command do
                // not carry over.
                foreach (System.Windows.Forms.CheckBox chk in _transitionChecks.Values)
                {
                    chk.Checked = false;
                }

                // When Data is InitCmdS, its transition list is used. A name with no matching
                // caption is skipped, so the value "XY" ticks nothing.
                foreach (String transition in (initCmd != null ? initCmd.Transition : cmd.Transition))
                {
                    if (_transitionChecks.ContainsKey(transition))
                    {
                        _transitionChecks[transition].Checked = true;
                    }
                }

                hexIndex.Text = initCmd != null ? initCmd.Index : "";
                hexSubIndex.Text = initCmd != null ? initCmd.SubIndex : "";
                hexData.Text = initCmd != null ? initCmd.Data : cmd.Data;
                tbComment.Text = initCmd != null ? initCmd.Comment : cmd.Comment;
            }

        }

        /// <summary>
        /// Reports success without copying any control value back to Data.
        /// </summary>
        protected override bool UpdatePageControlsToData()
        {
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

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.gbTransitions = new GroupBox();
            this.checkBox14 = new System.Windows.Forms.CheckBox();
            this.checkBox13 = new System.Windows.Forms.CheckBox();
            this.checkBox12 = new System.Windows.Forms.CheckBox();
            this.checkBox11 = new System.Windows.Forms.CheckBox();
            this.checkBox10 = new System.Windows.Forms.CheckBox();
            this.checkBox9 = new System.Windows.Forms.CheckBox();
            this.checkBox8 = new System.Windows.Forms.CheckBox();
            this.checkBox7 = new System.Windows.Forms.CheckBox();
            this.checkBox6 = new System.Windows.Forms.CheckBox();
            this.checkBox5 = new System.Windows.Forms.CheckBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.checkBox4 = new System.Windows.Forms.CheckBox();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.checkBox3 = new System.Windows.Forms.CheckBox();
            this.hexData = new HexValueEditor();
            this.hexIndex = new HexValueEditor();
            this.hexSubIndex = new HexValueEditor();
            this.label2 = new Label();
            this.label3 = new Label();
            this.label4 = new Label();
            this.label5 = new Label();
            this.tbComment = new TextBox();
            this.gbTransitions.SuspendLayout();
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
            this.label1.TabIndex = 0;
            this.label1.Text = "InitCmd";
            this.label1.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // gbTransitions
            // 
            this.gbTransitions.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.gbTransitions.Controls.Add(this.checkBox14);
            this.gbTransitions.Controls.Add(this.checkBox13);
            this.gbTransitions.Controls.Add(this.checkBox12);
            this.gbTransitions.Controls.Add(this.checkBox11);
            this.gbTransitions.Controls.Add(this.checkBox10);
            this.gbTransitions.Controls.Add(this.checkBox9);
            this.gbTransitions.Controls.Add(this.checkBox8);
            this.gbTransitions.Controls.Add(this.checkBox7);
            this.gbTransitions.Controls.Add(this.checkBox6);
            this.gbTransitions.Controls.Add(this.checkBox5);
            this.gbTransitions.Controls.Add(this.checkBox1);
            this.gbTransitions.Controls.Add(this.checkBox4);
            this.gbTransitions.Controls.Add(this.checkBox2);
            this.gbTransitions.Controls.Add(this.checkBox3);
            this.gbTransitions.Location = new Point(3, 26);
            this.gbTransitions.Name = "gbTransitions";
            this.gbTransitions.Size = new Size(355, 131);
            this.gbTransitions.TabIndex = 1;
            this.gbTransitions.TabStop = false;
            this.gbTransitions.Text = "Transitions";
            // 
            // checkBox14
            // 
            this.checkBox14.AutoSize = true;
            this.checkBox14.Location = new Point(235, 51);
            this.checkBox14.Name = "checkBox14";
            this.checkBox14.Size = new Size(40, 17);
            this.checkBox14.TabIndex = 13;
            this.checkBox14.Text = "SS";
            this.checkBox14.UseVisualStyleBackColor = true;
            // 
            // checkBox13
            // 
            this.checkBox13.AutoSize = true;
            this.checkBox13.Location = new Point(235, 28);
            this.checkBox13.Name = "checkBox13";
            this.checkBox13.Size = new Size(40, 17);
            this.checkBox13.TabIndex = 12;
            this.checkBox13.Text = "PP";
            this.checkBox13.UseVisualStyleBackColor = true;
            // 
            // checkBox12
            // 
            this.checkBox12.AutoSize = true;
            this.checkBox12.Location = new Point(165, 97);
            this.checkBox12.Name = "checkBox12";
            this.checkBox12.Size = new Size(32, 17);
            this.checkBox12.TabIndex = 11;
            this.checkBox12.Text = "II";
            this.checkBox12.UseVisualStyleBackColor = true;
            // 
            // checkBox11
            // 
            this.checkBox11.AutoSize = true;
            this.checkBox11.Location = new Point(165, 74);
            this.checkBox11.Name = "checkBox11";
            this.checkBox11.Size = new Size(36, 17);
            this.checkBox11.TabIndex = 10;
            this.checkBox11.Text = "BI";
            this.checkBox11.UseVisualStyleBackColor = true;
            // 
            // checkBox10
            // 
            this.checkBox10.AutoSize = true;
            this.checkBox10.Location = new Point(165, 51);
            this.checkBox10.Name = "checkBox10";
            this.checkBox10.Size = new Size(36, 17);
            this.checkBox10.TabIndex = 9;
            this.checkBox10.Text = "IB";
            this.checkBox10.UseVisualStyleBackColor = true;
            // 
            // checkBox9
            // 
            this.checkBox9.AutoSize = true;
            this.checkBox9.Location = new Point(165, 28);
            this.checkBox9.Name = "checkBox9";
            this.checkBox9.Size = new Size(37, 17);
            this.checkBox9.TabIndex = 8;
            this.checkBox9.Text = "OI";
            this.checkBox9.UseVisualStyleBackColor = true;
            // 
            // checkBox8
            // 
            this.checkBox8.AutoSize = true;
            this.checkBox8.Location = new Point(91, 97);
            this.checkBox8.Name = "checkBox8";
            this.checkBox8.Size = new Size(41, 17);
            this.checkBox8.TabIndex = 7;
            this.checkBox8.Text = "OP";
            this.checkBox8.UseVisualStyleBackColor = true;
            // 
            // checkBox7
            // 
            this.checkBox7.AutoSize = true;
            this.checkBox7.Location = new Point(91, 74);
            this.checkBox7.Name = "checkBox7";
            this.checkBox7.Size = new Size(41, 17);
            this.checkBox7.TabIndex = 6;
            this.checkBox7.Text = "OS";
            this.checkBox7.UseVisualStyleBackColor = true;
            // 
            // checkBox6
            // 
            this.checkBox6.AutoSize = true;
            this.checkBox6.Location = new Point(91, 51);
            this.checkBox6.Name = "checkBox6";
            this.checkBox6.Size = new Size(36, 17);
            this.checkBox6.TabIndex = 5;
            this.checkBox6.Text = "SI";
            this.checkBox6.UseVisualStyleBackColor = true;
            // 
            // checkBox5
            // 
            this.checkBox5.AutoSize = true;
            this.checkBox5.Location = new Point(91, 28);
            this.checkBox5.Name = "checkBox5";
            this.checkBox5.Size = new Size(41, 17);
            this.checkBox5.TabIndex = 4;
            this.checkBox5.Text = "SO";
            this.checkBox5.UseVisualStyleBackColor = true;
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new Point(22, 28);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new Size(36, 17);
            this.checkBox1.TabIndex = 0;
            this.checkBox1.Text = "IP";
            this.checkBox1.UseVisualStyleBackColor = true;
            // 
            // checkBox4
            // 
            this.checkBox4.AutoSize = true;
            this.checkBox4.Location = new Point(22, 97);
            this.checkBox4.Name = "checkBox4";
            this.checkBox4.Size = new Size(40, 17);
            this.checkBox4.TabIndex = 3;
            this.checkBox4.Text = "SP";
            this.checkBox4.UseVisualStyleBackColor = true;
            // 
            // checkBox2
            // 
            this.checkBox2.AutoSize = true;
            this.checkBox2.Location = new Point(22, 51);
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.Size = new Size(40, 17);
            this.checkBox2.TabIndex = 1;
            this.checkBox2.Text = "PS";
            this.checkBox2.UseVisualStyleBackColor = true;
            // 
            // checkBox3
            // 
            this.checkBox3.AutoSize = true;
            this.checkBox3.Location = new Point(22, 74);
            this.checkBox3.Name = "checkBox3";
            this.checkBox3.Size = new Size(36, 17);
            this.checkBox3.TabIndex = 2;
            this.checkBox3.Text = "PI";
            this.checkBox3.UseVisualStyleBackColor = true;
            // 
            // hexData
            // 
            this.hexData.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.hexData.Location = new Point(3, 254);
            this.hexData.Name = "hexData";
            this.hexData.Size = new Size(355, 20);
            this.hexData.TabIndex = 2;
            // 
            // hexIndex
            // 
            this.hexIndex.Location = new Point(3, 176);
            this.hexIndex.Name = "hexIndex";
            this.hexIndex.Size = new Size(99, 20);
            this.hexIndex.TabIndex = 3;
            // 
            // hexSubIndex
            // 
            this.hexSubIndex.Location = new Point(3, 215);
            this.hexSubIndex.Name = "hexSubIndex";
            this.hexSubIndex.Size = new Size(99, 20);
            this.hexSubIndex.TabIndex = 4;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(3, 160);
            this.label2.Name = "label2";
            this.label2.Size = new Size(33, 13);
            this.label2.TabIndex = 5;
            this.label2.Text = "Index";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(0, 199);
            this.label3.Name = "label3";
            this.label3.Size = new Size(52, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "SubIndex";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(3, 238);
            this.label4.Name = "label4";
            this.label4.Size = new Size(30, 13);
            this.label4.TabIndex = 6;
            this.label4.Text = "Data";
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(3, 277);
            this.label5.Name = "label5";
            this.label5.Size = new Size(51, 13);
            this.label5.TabIndex = 6;
            this.label5.Text = "Comment";
            // 
            // tbComment
            // 
            this.tbComment.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.tbComment.Location = new Point(3, 293);
            this.tbComment.Name = "tbComment";
            this.tbComment.Size = new Size(355, 20);
            this.tbComment.TabIndex = 7;
            // 
            // InitCmdPage
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.tbComment);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.hexSubIndex);
            this.Controls.Add(this.hexIndex);
            this.Controls.Add(this.hexData);
            this.Controls.Add(this.gbTransitions);
            this.Controls.Add(this.label1);
            this.Name = "InitCmdPage";
            this.Size = new Size(361, 453);
            this.gbTransitions.ResumeLayout(false);
            this.gbTransitions.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
