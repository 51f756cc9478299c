/*
 * A placeholder page whose only content is the centred label "No editor available", anchored to
 * fill the page as it resizes. It overrides no data methods, so it shows no data.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PxEtCatConfig.Editors
{
    public class NullPage : PxPage
    {
        private IContainer components = null;
        private Label label1;

        public NullPage()
            : base()
        {
            InitializeComponent();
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
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.label1.Location = new Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(412, 380);
            this.label1.TabIndex = 0;
            this.label1.Text = "No editor available";
            this.label1.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // NullPage
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.label1);
            this.Name = "NullPage";
            this.Size = new Size(415, 380);
            this.ResumeLayout(false);
        }
    }
}
