/*
 * Numeric editor built from four children: a title label across the top, a value label, and up and
 * down repeater buttons. The buttons add or subtract Step on the first press and again on each
 * repeat. Tapping the value label opens a PxNumericPadForm for direct entry. Every change goes
 * through the Value setter, which can round to an integer, reformats the label with the configured
 * decimal separator and precision, and then raises PxValueChanged only when SendEvent is true.
 * Clamping to MinValue and MaxValue applies only while the two differ.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using Velrazo.Drawing;
using Velrazo.NGManager;
using Velrazo.NGManager.OperatorPanel;
using System.Globalization;

namespace Velrazo.Forms
{
    public class PxDoubleUpDown : PxControl
    {
        /// <summary>
        /// Number format used both to display the value and to parse input from the pad; it is
        /// created by the DecimalSeparator setter.
        /// </summary>
        protected NumberFormatInfo _ni;
        private System.ComponentModel.IContainer components;
        private PxLabel lbTitle;
        private PxLabel lbValue;
        private PxRepeaterButton btnDown;
        private PxRepeaterButton btnUp;
        public ButtonsPos _buttonsPosition = ButtonsPos.bpTopBottom;
        protected int _buttonsWidth = 20;
        protected int _titleHeight = 20;
        protected string _title = "";
        protected int _digitalPlaces = 0;
        protected Boolean _integerValue = false;
        protected double _value;

        public PxDoubleUpDown()
        {
            // The children must exist before DecimalSeparator is set, because its setter calls
            // UpdateValue, which writes lbValue.Text.
            InitializeComponent();
            DecimalSeparator = ".";
            
        }
        protected override void Dispose(Boolean disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        void InitializeComponent()
        {
            this.lbTitle = new Velrazo.Forms.PxLabel();
            this.btnUp = new Velrazo.Forms.PxRepeaterButton();
            this.btnDown = new Velrazo.Forms.PxRepeaterButton();
            this.lbValue = new Velrazo.Forms.PxLabel();
            this.SuspendLayout();
            // 
            // btnUp
            // 
            this.btnUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnUp.Image = null;
            this.btnUp.BackColor = System.Drawing.Color.Transparent;
            this.btnUp.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnUp.Location = new System.Drawing.Point(195, 0);
            this.btnUp.Name = "btnUp";
            this.btnUp.RepeatTime = 200;
            this.btnUp.Size = new System.Drawing.Size(53, 39);
            this.btnUp.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnUp.WaitRepeatTime = 400;
            this.btnUp.MouseDown += new MouseEventHandler(BtnUpPxMouseDown);
            this.btnUp.RepeatData += new RepeatData(BtnUpRepeatData);
            // 
            // btnDown
            // 
            this.btnDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDown.Image = null;
            this.btnDown.BackColor = System.Drawing.Color.Transparent;
            this.btnDown.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnDown.Location = new System.Drawing.Point(195, 40);
            this.btnDown.Name = "btnDown";
            this.btnDown.RepeatTime = 200;
            this.btnDown.Size = new System.Drawing.Size(53, 37);
            this.btnDown.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnDown.WaitRepeatTime = 400;
            this.btnDown.MouseDown += new MouseEventHandler(BtnDownPxMouseDown);
            this.btnDown.RepeatData += new RepeatData(BtnDownRepeatData);
            // 
            // lbValue
            // 
            this.lbValue.BackColor = System.Drawing.Color.White;
            this.lbValue.Image = null;
            this.lbValue.ImageAlignment = Velrazo.Forms.PxDataAlign.daMiddleCenter;
            this.lbValue.ImageSize = new System.Drawing.Size(32, 32);
            this.lbValue.Location = new System.Drawing.Point(0, 0);
            this.lbValue.Name = "lbValue";
            this.lbValue.Size = new System.Drawing.Size(192, 76);
            this.lbValue.Text = "0";
            this.lbValue.TextAlignment = Velrazo.Forms.PxDataAlign.daMiddleLeft;
            this.lbValue.TransparentColor = System.Drawing.Color.Black;
            this.lbValue.PxMouseUp += new PxMouseUp(LbValuePxMouseUp);
            // 
            // lbTitle
            // 
            this.lbTitle.BackColor = System.Drawing.Color.Transparent;
            this.lbTitle.Image = null;
            this.lbTitle.ImageAlignment = PxDataAlign.daMiddleCenter;
            this.lbTitle.ImageSize = new System.Drawing.Size(32, 32);
            this.lbTitle.Location = new System.Drawing.Point(0, 0);
            this.lbTitle.Name = "lbTitle";
            this.lbTitle.Size = new System.Drawing.Size(192, 76);
            this.lbTitle.Text = "?";
            this.lbTitle.TextAlignment = Velrazo.Forms.PxDataAlign.daMiddleLeft;
            this.lbTitle.TransparentColor = System.Drawing.Color.Black;
            // 
            // PxDoubleUpDown
            // 
            this.Controls.Add(this.lbTitle);
            this.Controls.Add(this.lbValue);
            this.Controls.Add(this.btnDown);
            this.Controls.Add(this.btnUp);
            this.Name = "PxDoubleUpDown";
            this.Size = new System.Drawing.Size(248, 77);
            this.ResumeLayout(false);

        }
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            RepositionButtons();
        }
        /// <summary>
        /// Splits the area below the title between the buttons and the value label. Example in
        /// bpTopBottom at 248x77 with TitleHeight 20 and ButtonsWidth 20: h = 57 / 2 = 28, btnUp
        /// spans y 20 to 48 and btnDown y 48 to 75, both at x 227, and lbValue is 227 wide. Any
        /// other ButtonsPosition puts the down button on the left and the up button on the right,
        /// each 57 high, with lbValue between them from x 21 and 206 wide.
        /// </summary>
        protected virtual void RepositionButtons()
        {
            int h = this.Height - TitleHeight;
            if (ButtonsPosition == ButtonsPos.bpTopBottom)
            {
                h = h / 2;
                btnUp.Top = TitleHeight;
                btnUp.Left = this.Width - ButtonsWidth - 1;
                btnUp.Width = ButtonsWidth;
                btnUp.Height = h;

                btnDown.Top = btnUp.Bottom;
                btnDown.Left = this.Width - ButtonsWidth - 1;
                btnDown.Width = ButtonsWidth;
                btnDown.Height = h - 1;

                lbValue.Left = 1;
                lbValue.Top = TitleHeight;
                lbValue.Width = btnUp.Left;
                lbValue.Height = this.Height - 2;


                lbTitle.Top = 0;
                lbTitle.Left = 0;
                lbTitle.Width = Width;
                lbTitle.Height = TitleHeight;
            }
            else
            {
                btnDown.Top = TitleHeight;
                btnDown.Left = 1;
                btnDown.Width = ButtonsWidth;
                btnDown.Height = h;

                btnUp.Top = TitleHeight;
                btnUp.Left = Width - ButtonsWidth - 1;
                btnUp.Width = ButtonsWidth;
                btnUp.Height = h;

                lbValue.Top = TitleHeight;
                lbValue.Left = btnDown.Right;
                lbValue.Width = btnUp.Left - lbValue.Left;
                lbValue.Height = h;

                lbTitle.Top = 0;
                lbTitle.Left = 0;
                lbTitle.Width = Width;
                lbTitle.Height = TitleHeight;
            }
            // Repaints synchronously after every layout change, including each one made by the
            // ButtonsPosition, ButtonsWidth and TitleHeight setters.
            this.Refresh();

        }
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                // PxControl's setter ignores Color.Transparent, and the same colour is copied to
                // the value label so that it matches this control.
                base.BackColor = value;
                lbValue.BackColor = value;
            }
        }
        public override Font Font
        {
            get
            {
                return base.Font;
            }
            set
            {
                base.Font = value;
                // The null checks let this setter run before InitializeComponent has created the
                // children.
                if (btnUp != null)
                {
                    btnUp.Font = value;
                }
                if (btnDown != null)
                {
                    btnDown.Font = value;
                }
                if (lbValue != null)
                {
                    lbValue.Font = value;
                }
            }
        }
        public Boolean ShowBorder
        {
            get { return lbValue.ShowBorder; }
            set
            {
                lbValue.ShowBorder = value;
                Invalidate();
            }
        }
        public ButtonsPos ButtonsPosition
        {
            get { return _buttonsPosition; }
            set
            {
                _buttonsPosition = value;
                RepositionButtons();
            }
        }
        public int ButtonsWidth
        {
            get { return _buttonsWidth; }
            set
            {
                _buttonsWidth = value;
                RepositionButtons();
            }
        }
        public int TitleHeight
        {
            get { return _titleHeight; }
            set
            {
                _titleHeight = value;
                RepositionButtons();
            }
        }
        public string Title
        {
            get { return lbTitle.Text; }
            set { lbTitle.Text = value; }
        }
        public Color TitleForeColor
        {
            get { return lbTitle.ForeColor; }
            set { lbTitle.ForeColor = value; }
        }
        public Color TitleBackColor
        {
            get { return lbTitle.BackColor; }
            set { lbTitle.BackColor = value; }
        }
        public Image ButtonUpImage
        {
            get { return btnUp.Image; }
            set { btnUp.Image = value; }
        }
        public Image ButtonDownImage
        {
            get { return btnDown.Image; }
            set { btnDown.Image = value; }
        }
        /// <summary>
        /// Forwards to the value label, so it aligns the displayed number rather than this
        /// control's own text.
        /// </summary>
        public PxDataAlign TextAlignment
        {
            get { return lbValue.TextAlignment; }
            set
            {
                lbValue.TextAlignment = value;
            }
        }


        public string DecimalSeparator
        {
            get { return _ni.NumberDecimalSeparator; }
            set
            {
                // Created on the first assignment; later assignments reuse the same instance,
                // change only its separator and then reformat the value.
                if (_ni == null)
                {
                    _ni = new NumberFormatInfo();
                }
                _ni.NumberDecimalSeparator = value;
                UpdateValue();
            }
        }
        public int DigitalPlaces
        {
            get { return _digitalPlaces; }
            set
            {
                // Passed to Math.Round, which accepts 0 to 15 places and throws outside that
                // range.
                _digitalPlaces = value;
                UpdateValue();
            }
        }
        public Boolean IntegerValue
        {
            get { return _integerValue; }
            set
            {
                // Affects only later Value assignments; the current value is not re-rounded.
                _integerValue = value;
            }
        }

        /// <summary>
        /// Defaults to false, so PxValueChanged stays silent until a caller sets this.
        /// </summary>
        [Browsable(false)]
        public Boolean SendEvent { get; set; }
        public double Step { get; set; }
        /// <summary>
        /// MinValue and MaxValue both default to 0; while they are equal, the buttons and the pad
        /// apply no limits.
        /// </summary>
        public double MinValue { get; set; }
        public double MaxValue { get; set; }

        public double Value
        {
            get { return _value; }
            set
            {
                // With IntegerValue set, Convert.ToInt32 rounds halves to the even neighbour (2.5
                // becomes 2, 3.5 becomes 4) and throws OverflowException outside the int range.
                if (IntegerValue == false)
                {
                    _value = value;
                }
                else
                {
                    _value = Convert.ToInt32(value);
                }
                // The label is updated before listeners are notified, so handlers already see the
                // new text.
                UpdateValue();
                RaisePxValueChanged(EventArgs.Empty);
            }
        }
        /// <summary>
        /// Rounds for display only and leaves _value untouched; the general format drops trailing
        /// zeros, and a leading space is added. Example: Value 3.14159 with DigitalPlaces 2 and
        /// separator "," shows " 3,14", and 2.50 shows " 2,5".
        /// </summary>
        protected virtual void UpdateValue()
        {
            double d = Math.Round(Value, DigitalPlaces);
            String s = " " + d.ToString(_ni);
            lbValue.Text = s;
        }

        protected override void DrawBody(Graphics gr)
        {
            base.DrawBody(gr);
        }
        /// <summary>
        /// First press of the up button. It does nothing when limits are active and Value is
        /// already at or above MaxValue; otherwise it adds Step and clamps. Example: MinValue 0,
        /// MaxValue 10, Step 3 and Value 9 give 12, which is clamped to 10.
        /// </summary>
        void BtnUpPxMouseDown(object sender, MouseEventArgs e)
        {
            if (MaxValue != MinValue && Value >= MaxValue)
            {
                return;
            }
            double val = Value + Step;
            if ((MaxValue != MinValue) && (val > MaxValue))
            {
                val = MaxValue;
            }
            Value = val;
        }
        /// <summary>
        /// Same step as the first press, run for each repeat that btnUp reports while it is held.
        /// </summary>
        void BtnUpRepeatData(object sender, EventArgs e)
        {
            if (MaxValue != MinValue && Value >= MaxValue)
            {
                return;
            }
            double val = Value + Step;
            if ((MaxValue != MinValue) && (val > MaxValue))
            {
                val = MaxValue;
            }
            Value = val;
        }
        /// <summary>
        /// Mirror of the up press: it stops at MinValue and clamps any step that would go past it.
        /// </summary>
        void BtnDownPxMouseDown(object sender, MouseEventArgs e)
        {
            if (MaxValue != MinValue && Value <= MinValue)
            {
                return;
            }
            double val = Value - Step;
            if ((MaxValue != MinValue) && (val < MinValue))
            {
                val = MinValue;
            }
            Value = val;

        }
        /// <summary>
        /// Repeat counterpart of the down press, with the same limit rule.
        /// </summary>
        void BtnDownRepeatData(object sender, EventArgs e)
        {
            if (MaxValue != MinValue && Value <= MinValue)
            {
                return;
            }
            double val = Value - Step;
            if ((MaxValue != MinValue) && (val < MinValue))
            {
                val = MinValue;
            }
            Value = val;
        }
        /// <summary>
        /// Opens the numeric pad modally on mouse-up; any result other than OK leaves Value
        /// unchanged. The pad's value is converted with _ni, so it must use the configured decimal
        /// separator. While limits are active it is clamped on both sides before it goes through
        /// the Value setter.
        /// </summary>
        void LbValuePxMouseUp(object sender, MouseEventArgs e)
        {
            PxNumericPadForm frm = new PxNumericPadForm();
            if (frm.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            double val = Convert.ToDouble(frm.Value, _ni);
            if (MaxValue != MinValue)
            {
                if (val < MinValue)
                {
                    val = MinValue;
                }
                if (val > MaxValue)
                {
                    val = MaxValue;
                }
            }
            Value = val;
        }

        #region EVENTS Handling
        /// <summary>
        /// Hides the base event: subscribers attached through a PxControl reference are on the base
        /// event, which is never raised, so only this event fires.
        /// </summary>
        public new event PxValueChanged PxValueChanged = null;
        protected new void RaisePxValueChanged(EventArgs e)
        {
            if (SendEvent == false)
            {
                return;
            }

            if (PxValueChanged != null)
            {
                PxValueChanged(this, e);
            }
        }
        #endregion
    }
}
