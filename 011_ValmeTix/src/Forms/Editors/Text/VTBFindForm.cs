using System;
using System.Windows.Forms;

namespace ValmeTix.Forms.Editors.Text
{
	/// <summary>
	/// Modeless find box of the text editor: the text with match case, regex and whole word,
	/// searched with the document's FindNext. Closing only hides it, so the editor reuses it.
	/// </summary>
	public class VTBFindForm : Form
	{
		private IVTBFindDocumentProvider _document;

		public TextBox tbFind;
		private CheckBox cbMatchCase;
		private CheckBox cbRegex;
		private CheckBox cbWholeWord;
		private Button btFindNext;
		private Button btClose;

		public VTBFindForm(IVTBFindDocumentProvider document)
		{
			_document = document;
			InitializeComponent();
		}

		/// <summary>
		/// Looks for the next hit; the document selects it, or says that there is none.
		/// </summary>
		private void btFindNext_Click(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty(tbFind.Text))
				_document.FindNext(tbFind.Text, cbMatchCase.Checked, cbRegex.Checked, cbWholeWord.Checked);
		}

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				Hide();
				_document.Activate();
				return;
			}
			base.OnFormClosing(e);
		}

		#region form

		private CheckBox NewCheck(string text, int y)
		{
			CheckBox cb = new CheckBox();
			cb.AutoSize = true;
			cb.Location = new System.Drawing.Point(12, y);
			cb.Text = text;
			Controls.Add(cb);
			return cb;
		}

		private void InitializeComponent()
		{
			this.tbFind = new TextBox();
			this.tbFind.Location = new System.Drawing.Point(12, 12);
			this.tbFind.Size = new System.Drawing.Size(260, 20);
			this.Controls.Add(this.tbFind);
			this.cbMatchCase = NewCheck("@_Maiuscole/minuscole", 40);
			this.cbRegex = NewCheck("@_Espressione regolare", 62);
			this.cbWholeWord = NewCheck("@_Parola intera", 84);
			this.btFindNext = new Button();
			this.btFindNext.Location = new System.Drawing.Point(116, 110);
			this.btFindNext.Size = new System.Drawing.Size(75, 23);
			this.btFindNext.Text = "@_Trova";
			this.btFindNext.Click += new EventHandler(btFindNext_Click);
			this.Controls.Add(this.btFindNext);
			this.btClose = new Button();
			this.btClose.Location = new System.Drawing.Point(197, 110);
			this.btClose.Size = new System.Drawing.Size(75, 23);
			this.btClose.Text = "@_Chiudi";
			this.btClose.Click += delegate { Close(); };
			this.Controls.Add(this.btClose);
			this.AcceptButton = this.btFindNext;
			this.CancelButton = this.btClose;
			this.ClientSize = new System.Drawing.Size(284, 145);
			this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
			this.ShowInTaskbar = false;
			this.TopMost = true;
			this.Text = "@_Trova";
		}
		#endregion
	}
}
