/*
 * A fixed-size about box whose text the constructor builds from the application's product name and
 * version once the controls exist; OK, which is also the Enter key, closes it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PxEtCatConfig
{
	/// <summary>
	/// About box opened by the Info button of MainForm: program name, version and purpose.
	/// </summary>
	public class FrmInfo : Form
	{
		private Label lbInfo;
		private Button BtnOk;

		public FrmInfo()
		{
			InitializeComponent();
			lbInfo.Text = Application.ProductName + "\nVersion " + Application.ProductVersion +
				"\n\nEtherCAT configurator: imports a network XML and writes the .PxE and .xml files of the project.";
		}

		private void InitializeComponent()
		{
			this.lbInfo = new Label();
			this.BtnOk = new Button();
			this.SuspendLayout();
			// 
			// lbInfo
			// 
			this.lbInfo.Location = new Point(12, 12);
			this.lbInfo.Name = "lbInfo";
			this.lbInfo.Size = new Size(296, 90);
			// 
			// BtnOk
			// 
			this.BtnOk.DialogResult = DialogResult.OK;
			this.BtnOk.Location = new Point(233, 108);
			this.BtnOk.Name = "BtnOk";
			this.BtnOk.Size = new Size(75, 23);
			this.BtnOk.Text = "OK";
			// 
			// FrmInfo
			// 
			this.AcceptButton = this.BtnOk;
			this.ClientSize = new Size(320, 143);
			this.Controls.Add(this.lbInfo);
			this.Controls.Add(this.BtnOk);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FrmInfo";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Info";
			this.ResumeLayout(false);
		}
	}
}
