/*
 * A label control on PxIndustrialCtrlBase that supplies LBLabelRenderer as its default renderer
 * and adds a BodyColor beside the inherited BackColor, ForeColor, Font and Text. Each of these
 * five property setters stores the new value first and then calls CalculateDimensions, so every
 * visual change is followed by a recalculation that already sees the new value. The getters return
 * the stored value unchanged. The constructor only sets the designer name and a starting size of
 * 350 by 103 through InitializeComponent.
 */
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using Velrazo.Core.Globalization;

namespace Velrazo.NGManager.OperatorPanel
{
    public class LBLabel : PxIndustrialCtrlBase
    {
        #region Members
        //Members
        private IContainer components;
        /// <summary>
        /// Backing field for BodyColor; it starts black until the property is set.
        /// </summary>
        private Color _bodyColor = Color.Black;
        #endregion
        #region Public
        #region Constructors
        //Constructors
        public LBLabel()
        {
            InitializeComponent();
        }
        #endregion
        #region Methods
        //virtual Methods
        protected override IPxControlRenderer CreateDefaultRenderer()
        {
            // Each call returns a new LBLabelRenderer instance as this control's default renderer.
            return new LBLabelRenderer();
        }
        #endregion
        #region Properties
        //Properties
        public Color BodyColor
        {
            get
            {
                return _bodyColor;
            }
            set
            {
                _bodyColor = value;
                // The value is stored before CalculateDimensions runs, so the recalculation reads
                // the new body colour.
                CalculateDimensions();
            }
        }
        #endregion
        #endregion
        #region Overrides
        #region Methods
        //Overrides
        protected override void Dispose(bool disposing)
        {
            // The null check lets disposal go ahead when no component container was created.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #region Properties
        //Properties
        public override Color BackColor
        {
            get
            {
                return base.BackColor;
            }
            set
            {
                // The base setter runs first so CalculateDimensions sees the updated background
                // colour.
                base.BackColor = value;
                CalculateDimensions();
            }
        }
        public override Color ForeColor
        {
            get
            {
                return base.ForeColor;
            }
            set
            {
                base.ForeColor = value;
                CalculateDimensions();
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
                // As with the colours, the font is applied before the recalculation.
                base.Font = value;
                CalculateDimensions();
            }
        }
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                // Changing the text also recalculates, after the base has stored the new string.
                base.Text = value;
                CalculateDimensions();
            }
        }
        #endregion
        #endregion
        #region Private
        #region Methods
        //Private Methods
        private void InitializeComponent()
        {
            this.SuspendLayout();
            
            // LBLabel
            this.Name = "LBLabel";
            this.Size = new System.Drawing.Size(350, 103);
            
            this.ResumeLayout(false);
        }
        #endregion
        #endregion
    }
}
