/*
 * Moves the data of one DCcs object between the page and its controls. UpdateDataToPageControls
 * fills three display labels and the ShiftTime box. UpdatePageControlsToData writes the box back
 * and returns false when it cannot.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PxEtCatConfig.Editors
{
    /// <summary>
    /// Shows the distributed-clock data of one slave and edits its ShiftTime, the value that Save
    /// writes; CycleTime0 is overwritten from TAU at save.
    /// </summary>
    public class DCPage : PxPage
    {
        private System.ComponentModel.IContainer components = null;
        private Label label1;
        private Label lbReferenceClock;
        private Label lbCycleTime0;
        private Label lbCycleTime1;
        private TextBox tbShiftTime;

        public DCPage()
            : base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Data that is null or not DC data leaves the controls as they were.
        /// </summary>
        protected override void UpdateDataToPageControls()
        {
            // Only ShiftTime has an editable control; the three labels are for display only.
            DCcs dc = this.Data as DCcs;
            if (dc == null)
            {
                return;
            }

            lbReferenceClock.Text = "ReferenceClock = " + dc.ReferenceClock;
            lbCycleTime0.Text = "CycleTime0 = " + dc.CycleTime0;
            lbCycleTime1.Text = "CycleTime1 = " + dc.CycleTime1;
            tbShiftTime.Text = dc.ShiftTime;
        }

        /// <summary>
        /// The shift time is written to the slave configuration as an unsigned number, so any
        /// other text is not stored and false is returned.
        /// </summary>
        protected override bool UpdatePageControlsToData()
        {
            DCcs dc = this.Data as DCcs;
            uint shift;
            // uint.TryParse rejects an empty box, a negative number and anything above 4294967295,
            // and dc is then left unchanged; surrounding spaces are allowed, so " 0042 " is stored
            // as "42".
            if (dc == null || !uint.TryParse(tbShiftTime.Text, out shift))
            {
                return false;
            }

            dc.ShiftTime = shift.ToString();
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
        /// The navy heading label stretches with the page width. AutoScaleMode.None keeps every
        /// position in fixed pixels, and layout runs once, after all controls are added.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.lbReferenceClock = new Label();
            this.lbCycleTime0 = new Label();
            this.lbCycleTime1 = new Label();
            this.tbShiftTime = new TextBox();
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
            this.label1.Text = "DC";
            this.label1.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // lbReferenceClock, lbCycleTime0, lbCycleTime1
            // 
            this.lbReferenceClock.AutoSize = true;
            this.lbReferenceClock.Location = new Point(3, 30);
            this.lbCycleTime0.AutoSize = true;
            this.lbCycleTime0.Location = new Point(3, 50);
            this.lbCycleTime1.AutoSize = true;
            this.lbCycleTime1.Location = new Point(3, 70);
            // 
            // label2, tbShiftTime
            // 
            label2.AutoSize = true;
            label2.Location = new Point(3, 96);
            label2.Text = "ShiftTime";
            this.tbShiftTime.Location = new Point(3, 112);
            this.tbShiftTime.Name = "tbShiftTime";
            this.tbShiftTime.Size = new Size(120, 20);
            this.tbShiftTime.TabIndex = 0;
            // 
            // DCPage
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.tbShiftTime);
            this.Controls.Add(label2);
            this.Controls.Add(this.lbCycleTime1);
            this.Controls.Add(this.lbCycleTime0);
            this.Controls.Add(this.lbReferenceClock);
            this.Controls.Add(this.label1);
            this.Name = "DCPage";
            this.Size = new Size(361, 453);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
