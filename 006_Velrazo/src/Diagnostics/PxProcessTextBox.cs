/*
 * A text box that implements IPxProcessOutput by appending text, and that can be written to from
 * any thread.
 */
namespace Velrazo.Diagnostics
{
    public class PxProcessTextBox : System.Windows.Forms.TextBox, Velrazo.Core.Diagnostics.IPxProcessOutput
    {
        #region PROTECTED DELEGATES
        protected delegate void UpdateTextDelegate(string str);
        #endregion

        #region Core.Diagnostics.IPxProcessOutput Members

        public void WriteLine(string text) {
            // Appends Environment.NewLine.
            string newText = text + System.Environment.NewLine;
            Write(newText);
        }

        public void Write(string text) {
            // Chequear si estoy en el hilo correcto.
            if (!this.InvokeRequired) {
                this.AppendText(text);
                return;
            }
            // Off the UI thread, the call is queued back into Write with BeginInvoke and appended
            // on the control's thread; the caller does not wait for it.
            UpdateTextDelegate d = new UpdateTextDelegate(this.Write);
            this.BeginInvoke(d, new object[] { text });

        }

        #endregion
    }
}
