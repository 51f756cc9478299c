/*
 * Builds the dialog in code: a prompt label, a multiline text box and OK and Annulla buttons. Both
 * buttons close the form through their DialogResult when it is shown with ShowDialog. The caller
 * checks for DialogResult.OK and then reads Message.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Velrazo.Exceptions
{
    /// <summary>
    /// Asks for the text that goes with an error report; OK keeps it in Message.
    /// </summary>
    internal class PxBodyForm : Form
    {
        private TextBox tbMessage;

        public PxBodyForm()
        {
            // Set before the anchored controls are added, so the change does not move them.
            ClientSize = new Size(424, 237);
            Label lb = new Label();
            lb.Text = "Descrivere cosa si stava facendo quando si è verificato l'errore :";
            lb.SetBounds(12, 9, 400, 20);
            tbMessage = new TextBox();
            tbMessage.Multiline = true;
            tbMessage.ScrollBars = ScrollBars.Vertical;
            tbMessage.SetBounds(12, 32, 400, 160);
            // Anchored on all four sides, the box grows with the form and keeps its margins: 12 +
            // 400 = 412 leaves 12 pixels of the 424-wide client area on the right.
            tbMessage.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            Button btnOk = new Button();
            btnOk.Text = "OK";
            btnOk.DialogResult = DialogResult.OK;
            btnOk.SetBounds(256, 200, 75, 25);
            // Both buttons keep their distance from the bottom-right corner when the form is
            // resized.
            btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            Button btnCancel = new Button();
            btnCancel.Text = "Annulla";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.SetBounds(337, 200, 75, 25);
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            Controls.AddRange(new Control[] { lb, tbMessage, btnOk, btnCancel });
            // Pressing Esc clicks Annulla, so the dialog returns DialogResult.Cancel.
            CancelButton = btnCancel;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowIcon = false;
            Text = "Messaggio";
        }

        public string Message
        {
            get { return tbMessage.Text; }
            // A caller can fill the box before showing the dialog; after OK, the getter returns
            // whatever was typed.
            set { tbMessage.Text = value; }
        }
    }
}
