/*
 * Copies a network's label and comment into two text boxes when Network is set. OnFormClosed
 * copies both texts back only if the dialog ended with OK; neither value is checked.
 */
using System;
using System.Windows.Forms;

using ValmeTix.Data.Graphic.LD;

namespace ValmeTix.Forms.Editors.Graphic.LD
{
    /// <summary>
    /// Dialog for a network's label and comment. Changes reach the network only when the dialog
    /// closes with OK.
    /// </summary>
    public class ValmeTixLDNetworkPropForm : Form
    {
        protected ValmeTixLDNetwork _network;

        private System.ComponentModel.IContainer components;
        private Button btnCancel;
        private Button btnOk;
        private Label label1;
        private TextBox tbLabel;
        private Label label2;
        private TextBox tbComment;
        private Velrazo.Globalization.LocaleMng localeMng;

        public ValmeTixLDNetworkPropForm()
        {
            InitializeComponent();
        }

        public ValmeTixLDNetwork Network
        {
            get { return _network; }
            // Setting the network fills the controls immediately.
            set
            {
                _network = value;
                // A null network leaves the boxes with whatever they held before.
                if (_network == null)
                    return;
                tbLabel.Text = _network.Label;
                tbComment.Text = _network.Comment;
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Cancel, or closing the window in any other way, skips the write, so the network is
            // not changed.
            if (DialogResult == DialogResult.OK && Network != null)
            {
                // Text is written as it is, so emptying a box clears the network's label or
                // comment.
                Network.Label = tbLabel.Text;
                Network.Comment = tbComment.Text;
            }

            base.OnFormClosed(e);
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

        private void InitializeComponent()
        {
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.tbLabel = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.tbComment = new System.Windows.Forms.TextBox();
            this.localeMng = new Velrazo.Globalization.LocaleMng();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(197, 189);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 3;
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
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "@_Ok";
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(260, 17);
            this.label1.Text = "@_Etichetta";
            // 
            // tbLabel
            // 
            this.tbLabel.Location = new System.Drawing.Point(12, 29);
            this.tbLabel.Name = "tbLabel";
            this.tbLabel.Size = new System.Drawing.Size(260, 20);
            this.tbLabel.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(12, 55);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(260, 17);
            this.label2.Text = "@_Commento";
            // 
            // tbComment
            // 
            this.tbComment.Location = new System.Drawing.Point(12, 75);
            this.tbComment.Multiline = true;
            this.tbComment.Name = "tbComment";
            this.tbComment.Size = new System.Drawing.Size(260, 105);
            this.tbComment.TabIndex = 1;
            // 
            // localeMng
            // 
            this.localeMng.Form = this;
            // 
            // ValmeTixLDNetworkPropForm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(284, 224);
            this.Controls.Add(this.tbComment);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tbLabel);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ValmeTixLDNetworkPropForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "@_Proprietà network";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
