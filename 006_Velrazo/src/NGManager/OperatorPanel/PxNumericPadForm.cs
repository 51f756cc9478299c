/*
 * Builds a 4 by 4 grid of keypad buttons in code, all sharing Key_Click, which edits the text box
 * through Value. OK and Esc close the dialog through their DialogResult, so the caller reads Value
 * after ShowDialog returns DialogResult.OK. Value is plain text, and the caller must parse it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Velrazo.NGManager.OperatorPanel
{
    /// <summary>
    /// Touch keypad: digits, "." and "-" append to the text, C clears it, "&lt;" deletes the last
    /// character. OK closes with DialogResult.OK and Value holds the typed text.
    /// </summary>
    public class PxNumericPadForm : Form
    {
        private TextBox tbValue;

        public PxNumericPadForm()
        {
            Text = "Valore";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            // Four 64-pixel columns plus margins give a width of 264; the text row and four button
            // rows fit in 5 * 56 + 8 = 288 pixels of height.
            ClientSize = new Size(4 * 64 + 8, 5 * 56 + 8);
            Font = new Font(FontFamily.GenericSansSerif, 14f);

            tbValue = new TextBox();
            tbValue.Name = "tbValue";
            tbValue.TextAlign = HorizontalAlignment.Right;
            tbValue.SetBounds(4, 12, 4 * 64, 32);
            Controls.Add(tbValue);

            string[] keys = { "7", "8", "9", "C", "4", "5", "6", "<", "1", "2", "3", "-", "0", ".", "OK", "Esc" };
            for (int i = 0; i < keys.Length; i++)
            {
                Button b = new Button();
                b.Text = keys[i];
                b.Name = "btn" + i;
                // The button goes in column i % 4 and row i / 4; for example key 7, "<", lands at
                // x 4 + 3 * 64 = 196 and y 60 + 56 = 116.
                b.SetBounds(4 + (i % 4) * 64, 60 + (i / 4) * 56, 60, 52);
                b.Click += new EventHandler(Key_Click);
                Controls.Add(b);
                if (keys[i] == "OK")
                {
                    b.DialogResult = DialogResult.OK;
                    // The Enter key presses OK, and the Esc key presses the Esc button.
                    AcceptButton = b;
                }
                else if (keys[i] == "Esc")
                {
                    b.DialogResult = DialogResult.Cancel;
                    CancelButton = b;
                }
            }
        }

        /// <summary>
        /// The text shown and typed on the keypad.
        /// </summary>
        public string Value
        {
            get { return tbValue.Text; }
            set { tbValue.Text = value; }
        }

        private void Key_Click(object sender, EventArgs e)
        {
            string key = ((Button)sender).Text;
            // Keys are told apart by their label text, so changing a label changes what the key
            // does; OK and Esc also arrive here and are ignored.
            if (key == "C")
                Value = string.Empty;
            else if (key == "<")
            {
                if (Value.Length > 0)
                    Value = Value.Substring(0, Value.Length - 1);
            }
            else if (key != "OK" && key != "Esc")
                Value += key;
        }
    }
}
