/*
 * Holds the contact being edited and an optional IValmeTixDataProvider. Setting Contact copies its
 * name and type into the text box and one of four radio buttons. The select button can replace the
 * name with a variable chosen through the provider. On a close with OK, OnFormClosing blocks an
 * empty name, then OnFormClosed writes the name and the checked type back.
 */
using System;
using System.Windows.Forms;

using ValmeTix.Editors;
using ValmeTix.Data.Graphic.LD;

namespace ValmeTix.Forms.Editors.Graphic.LD
{
    /// <summary>
    /// Dialog for a contact's name and type. Changes reach the contact only when the dialog
    /// closes with OK.
    /// </summary>
    public class ValmeTixLDContactPropForm : Form
    {
        protected ValmeTixLDContact _contact;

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

        public ValmeTixLDContactPropForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// May stay null; the select button then does nothing.
        /// </summary>
        public IValmeTixDataProvider Provider { get; set; }

        public ValmeTixLDContact Contact
        {
            get { return _contact; }
            // Setting the contact fills the controls immediately.
            set
            {
                _contact = value;
                UpdateValues();
            }
        }

        /// <summary>
        /// Without a contact this returns at once, so setting Contact to null leaves the controls
        /// showing the previous values.
        /// </summary>
        protected void UpdateValues()
        {
            if (_contact == null)
                return;

            tbName.Text = _contact.Name;

            switch (_contact.ContactType)
            {
                case ContactType.Negate: rbNegate.Checked = true; break;
                case ContactType.Positive: rbPositive.Checked = true; break;
                case ContactType.Negative: rbNegative.Checked = true; break;
                // Normal and any other type not listed here check rbNormal.
                default: rbNormal.Checked = true; break;
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK)
            {
                // Cancelling the close keeps the dialog open so the user can enter a name; the
                // base handler is skipped in that case.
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
            // This runs only after OnFormClosing allowed the close, so on OK the name is never
            // empty here.
            if (DialogResult == DialogResult.OK && Contact != null)
            {
                Contact.Name = tbName.Text;

                // The four buttons share one group box, so at most one is checked; if none is, the
                // contact keeps its old type.
                if (rbNormal.Checked)
                    Contact.ContactType = ContactType.Normal;

                if (rbNegate.Checked)
                    Contact.ContactType = ContactType.Negate;

                if (rbPositive.Checked)
                    Contact.ContactType = ContactType.Positive;

                if (rbNegative.Checked)
                    Contact.ContactType = ContactType.Negative;
            }

            base.OnFormClosed(e);
        }

        private void btnSelect_Click(object sender, EventArgs e)
        {
            if (Provider == null)
                return;

            object sel = Provider.SelectVariable();

            // A null result leaves the typed name as it is; otherwise the provider turns the
            // selection into the name that is shown.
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
        /// Builds one contact-type radio button at the given point inside groupBox1 and returns it,
        /// so groupBox1 must exist before any call.
        /// </summary>
        private RadioButton NewTypeButton(string name, string text, int x, int y, int tab)
        {
            RadioButton rb = new RadioButton();
            rb.AutoSize = true;
            rb.Location = new System.Drawing.Point(x, y);
            rb.Name = name;
            rb.TabIndex = tab;
            rb.TabStop = true;
            rb.Text = text;
            rb.UseVisualStyleBackColor = true;
            this.groupBox1.Controls.Add(rb);
            return rb;
        }

        private void InitializeComponent()
        {
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.tbName = new System.Windows.Forms.TextBox();
            this.btnSelect = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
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
            this.btnCancel.TabIndex = 8;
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
            this.btnOk.TabIndex = 7;
            this.btnOk.Text = "@_Ok";
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(260, 17);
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
            this.groupBox1.Location = new System.Drawing.Point(12, 55);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(260, 128);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "@_Tipo";
            this.rbNormal = NewTypeButton("rbNormal", "@_Normale( )", 26, 28, 3);
            this.rbNegate = NewTypeButton("rbNegate", "@_Negato (/)", 26, 51, 4);
            this.rbPositive = NewTypeButton("rbPositive", "@_Positivo (P)", 144, 28, 5);
            this.rbNegative = NewTypeButton("rbNegative", "@_Negativo (N)", 144, 51, 6);
            // 
            // localeMng
            // 
            this.localeMng.Form = this;
            // 
            // ValmeTixLDContactPropForm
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
            this.Name = "ValmeTixLDContactPropForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "@_Proprietà contatto";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
