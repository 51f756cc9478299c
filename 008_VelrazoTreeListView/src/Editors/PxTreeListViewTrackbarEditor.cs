using System;
using System.Windows.Forms;

namespace Velrazo.TreeListView.Editors
{
    /// <summary>
    /// Defines a trackbar in place editor
    /// </summary>
    public class PxTreeListViewTrackbarEditor : PxTreeListViewCtrlEditorBase
    {
        /// <summary>
        /// Private variable for handle the TrackBar Control
        /// </summary>
        private TrackBar _tb;
        /// <summary>
        /// Default constructor
        /// </summary>
        public PxTreeListViewTrackbarEditor() 
        { 
        }
        /// <summary>
        /// Creates the TreeBar control
        /// </summary>
        protected override void Init()
        {
            // Runs from the base constructor. The range is 0 to 200, in steps of 1, or 10 for a
            // large change.
            _tb = new TrackBar();
            _tb.SmallChange = 1;
            _tb.LargeChange = 10;
            _tb.Minimum = 0;
            _tb.Maximum = 200;
            _tb.TickStyle = TickStyle.None;
            _tb.AutoSize = false;
            // _ctrl must point at the trackbar because the base StartEdit and StopEdit work only
            // through _ctrl.
            _ctrl = _tb;
            // The base StopEdit compares and reports _ctrl.Text, so the text follows the position.
            _tb.ValueChanged += delegate { _tb.Text = _tb.Value.ToString(); };
            _ctrl.LostFocus += new EventHandler(ctrl_LostFocus);
            _ctrl.PreviewKeyDown += new PreviewKeyDownEventHandler(ctrl_PreviewKeyDown);
        }

        /// <summary>
        /// Override to set the control text
        /// </summary>
        /// <param name="s">The string to be displayed</param>
        protected override void SetControlValue(string s)
        {
            try
            {
                // Text that is null gives 0. Text that does not parse, or a value outside 0 to 200
                // (for example "300"), throws and is caught, so the value falls back to 0.
                Int32 val = Convert.ToInt32(s);
                _tb.Value = val;
            }
            catch
            {
                _tb.Value = 0;
            }
            _tb.Text = _tb.Value.ToString();
        }
        /// <summary>
        /// Override to gets the control text
        /// </summary>
        /// <param name="si">The subitem</param>
        protected override void GetControlValue(PxTreeListViewSubitem si)
        {
            // Writes the position back as decimal text, for example 42 becomes "42".
            String val = _tb.Value.ToString();
            si.Text = val;
        }
    }
}
