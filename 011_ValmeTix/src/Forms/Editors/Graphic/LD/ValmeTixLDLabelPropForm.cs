/*
 * Keeps the label and the network list in separate fields. Both setters call UpdateValues, so the
 * two may be set in either order and the list still ends with the label's network selected.
 * OnFormClosed writes the network of the selected item back to the label.
 */
using System;
using System.Windows.Forms;

using ValmeTix.Data.Graphic;
using ValmeTix.Data.Graphic.LD;

namespace ValmeTix.Forms.Editors.Graphic.LD
{
    /// <summary>
    /// Dialog that picks the network a label jumps to. The label changes only when the dialog
    /// closes with OK and a network is chosen.
    /// </summary>
    public class ValmeTixLDLabelPropForm : Form
    {
        protected ValmeTixLDLabel _label;
        protected ValmeTixNetworksCollection _networks;

        private System.ComponentModel.IContainer components;
        private Button btnCancel;
        private Button btnOk;
        private System.Windows.Forms.Label label1;
        private ListBox lbNetworks;
        private Velrazo.Globalization.LocaleMng localeMng;

        public ValmeTixLDLabelPropForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The networks offered in the list, one NetworkItem each.
        /// </summary>
        public ValmeTixNetworksCollection Networks
        {
            get { return _networks; }
            set
            {
                _networks = value;
                // The list is cleared first, so setting Networks again replaces the entries; a
                // null collection leaves the list empty and skips the selection step.
                lbNetworks.Items.Clear();
                if (_networks == null)
                    return;
                // The foreach casts each entry to ValmeTixLDNetwork, and NetworkItem wraps it for
                // the list box.
                foreach (ValmeTixLDNetwork net in _networks)
                    lbNetworks.Items.Add(new NetworkItem { Network = net });
                UpdateValues();
            }
        }

        public ValmeTixLDLabel Label
        {
            get { return _label; }
            set
            {
                _label = value;
                UpdateValues();
            }
        }

        /// <summary>
        /// Selects the label's current target, if it is among the networks.
        /// </summary>
        protected void UpdateValues()
        {
            if (_label == null)
                return;
            // Networks are compared by reference. If one appears more than once, the last match
            // stays selected; if none matches, the selection stays as it was.
            foreach (NetworkItem item in lbNetworks.Items)
                if (item.Network == _label.Network)
                    lbNetworks.SelectedItem = item;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // After Cancel, or with nothing selected, the label keeps its old network.
            NetworkItem item = lbNetworks.SelectedItem as NetworkItem;
            if (DialogResult == DialogResult.OK && Label != null && item != null)
            {
                Label.Network = item.Network;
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
            this.lbNetworks = new System.Windows.Forms.ListBox();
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
            this.btnCancel.TabIndex = 2;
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
            this.btnOk.TabIndex = 1;
            this.btnOk.Text = "@_Ok";
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(260, 17);
            this.label1.Text = "@_Salta al network";
            // 
            // lbNetworks
            // 
            this.lbNetworks.Location = new System.Drawing.Point(12, 29);
            this.lbNetworks.Name = "lbNetworks";
            this.lbNetworks.Size = new System.Drawing.Size(260, 147);
            this.lbNetworks.TabIndex = 0;
            // 
            // localeMng
            // 
            this.localeMng.Form = this;
            // 
            // ValmeTixLDLabelPropForm
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(284, 224);
            this.Controls.Add(this.lbNetworks);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ValmeTixLDLabelPropForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "@_Proprietà label";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
