/*
 * A text box that turns its text red while the text fails the check below and back to the normal
 * window-text colour once it passes. The check runs on every text change.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace PxEtCatConfig.Editors
{
    public class HexValueEditor : TextBox
    {
        public HexValueEditor()
        {
            this.TextChanged += new EventHandler(This_TextChanged);
        }

        private void This_TextChanged(object sender, EventArgs e)
        {
            if (!CheckValue(this.Text))
            {
                this.ForeColor = Color.Red;
                return;
            }

            this.ForeColor = SystemColors.WindowText;
        }

        /// <summary>
        /// Null or empty text passes. Text without "0x" must parse as a decimal Int32. Otherwise
        /// the first two characters are dropped and the rest must convert as base 16: "0x1F"
        /// becomes "1F", which is 31. A bad digit makes the conversion throw, and that gives false.
        /// </summary>
        private Boolean CheckValue(String txt)
        {
            if (String.IsNullOrEmpty(txt))
            {
                return true;
            }

            Int32 prefixIndex = txt.IndexOf("0x");

            Boolean result = true;

            if (prefixIndex < 0)
            {
                Int32 val = 0;
                result = Int32.TryParse(txt, out val);
            }
            else
            {
                String hex_val = txt.Substring(2);

                try
                {
                    Convert.ToInt32(hex_val, 16);
                }
                catch
                {
                    result = false;
                }
            }

            return result;
        }
    }
}
