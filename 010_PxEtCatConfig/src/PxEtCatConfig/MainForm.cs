/*
 * Main window hosting MainCtrl plus Import, Save, Info and Exit buttons, which forward to MainCtrl
 * or open an info box. It is built either from a file and a TAU value or from command-line
 * arguments; in the latter case TAU and the project path come from the registry and the matching
 * .xml is loaded when it exists. On a close that MainCtrl does not cancel, the VTB and TAU
 * registry values are reset. The title shows the product name and the loaded file, or "NoName".
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Collections.Generic;
using System.IO;
using Velrazo.Ethercat.Custom;

using System.Globalization;

namespace PxEtCatConfig
{
	public class MainForm : System.Windows.Forms.Form
	{
        /// <summary>
        /// Registry key holding both values read at start and reset on close.
        /// </summary>
        private const string KeyName = @"HKEY_CURRENT_USER\Software\Velrazo\VTB\CfgEthCat";
        private PxEtCatSettings _settings;
#region NumberFormatInfo
        /// <summary>
        /// A fixed "." decimal separator makes TAU parse the same whatever the machine culture.
        /// </summary>
        private NumberFormatInfo _ni = new NumberFormatInfo();
#endregion

#region Attributes
        private System.Windows.Forms.Button BtnClose;
        private System.Windows.Forms.Button BtnInfo;
        private System.Windows.Forms.Button BtnGenera;
        private System.Windows.Forms.Button BtnImportCfg;
        private PxEtCatConfig.MainCtrl mainCtrl;
		private System.ComponentModel.IContainer components = null;
#endregion

        /// <summary>
        /// Nothing is read from the registry on this path, yet closing the form still resets the
        /// registry values.
        /// </summary>
        public MainForm(string file, double tau)
        {
            // Fix separator symbol in conversion
            _ni.NumberDecimalSeparator = ".";
            // Take the Settings singleton...
            _settings = PxEtCatSettings.Instance;

            // Main form initialization
            InitializeComponent();

            // Subscription of the handler for FormClosing event
            FormClosing += new FormClosingEventHandler(This_FormClosing);

            // Title setting
            UpdateTitle(null);
						
            // TAU is set before the load, which copies it into the master configuration.
            _settings.VTBTau = tau;
            mainCtrl.LoadXml(file);
            UpdateTitle(file);

        }
		
		/// <summary>
		/// Pass-through to the settings singleton, so it shares state with every other user of
		/// PxEtCatSettings.Instance.
		/// </summary>
		public string ProjectPath
        {
            get {return _settings.PathPxp;}
            set {_settings.PathPxp = value;}
        }

        public string PxpName
        {
            get {return _settings.PxpName;}
            set {_settings.PxpName = value;}
        }

        /// <summary>
        /// Arguments reach the settings before the form is built; the registry then supplies TAU
        /// and the project path.
        /// </summary>
        public MainForm(string[] args)
        {
            // Fix separator symbol in conversion
            _ni.NumberDecimalSeparator = ".";
            //Take the Settings singleton...
            _settings = PxEtCatSettings.Instance;

            // Parse arguments
            _settings.Arguments.Parse(args);

			// Main form initialization
            InitializeComponent();
			// Subscription of the handler for FormClosing event
            FormClosing += new FormClosingEventHandler(This_FormClosing);

            // Title setting
            UpdateTitle(null);
			
			// TAU is read before the XML is loaded, since the load copies it into the master
			// configuration that Save writes.
			// A missing value gives the int -1, so the string cast throws and VTBTau ends up -1. A
			// missing key gives null, and Trim throws into the same catch.
			object tau = Registry.GetValue(KeyName, "TAU", -1);
			
			try {
			tau = ((string)tau).Trim();
			// A value starting with a comma has that comma replaced by "0.".
			if (((string)tau).IndexOf(",") == 0) {
				tau = ((string)tau).Remove(0, 1);
				tau = "0." + (string)tau;
				
			}
            // A value of ",5" becomes "0.5" above and converts to 0.5; any exception from the
            // cast, the trim or the conversion ends in the catch.
            _settings.VTBTau = Convert.ToDouble(tau, _ni);
			}
			catch {
				MessageBox.Show("Uanble to convert TAU value", 
                            "PxEtCatConfig",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
				_settings.VTBTau = -1;
			}

            // A missing key gives null, handled below; a missing value gives the "Not Install"
            // default, which is not empty and is therefore treated as a path.
            _settings.PathPxp = (string)Registry.GetValue(KeyName, "VTB", "Not Install");
			if (_settings.PathPxp == null) {
				_settings.PathPxp = "";
			}
            // An empty path skips loading and keeps the NoName title.
            if (_settings.PathPxp != "")
            {
                // Tolgo l'estenzione .pxp
                _settings.PathPxp = mainCtrl.RemoveExtension(_settings.PathPxp);
                // Check esistenza Configurazione
                if (!File.Exists(_settings.PathPxp + ".xml"))
                {
                    // The message shows the path without its extension followed by ".xml"; the
                    // form still opens so a configuration can be imported.
                    MessageBox.Show("The File" + _settings.PathPxp +
                    ".xml was not saved...\nYou must import a configuration.",
                        "PxEtCatConfig",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
                else
                {
                    string _file = _settings.PathPxp + ".xml";
                    mainCtrl.LoadXml(_file);
                    UpdateTitle (_file);
                }
            }
        }

		/* the event handler method */        
        private void This_FormClosing(object sender, FormClosingEventArgs e)
        {
			// MainCtrl decides first and may set e.Cancel to keep the form open, in which case the
			// registry is left untouched.
			mainCtrl.Main_FormClosing(sender, e);
			
			if (e.Cancel)
				return;

			// With VTB cleared and TAU stored as the int -1, a later argument-based start skips
			// loading and takes the TAU error path unless fresh values are written first.
			Registry.SetValue(KeyName, "VTB", "");
            Registry.SetValue(KeyName, "TAU", -1);
        }

        private void BtnImportCfg_Click(object sender, EventArgs e)
        {
            // The returned string becomes the title; a null or empty result leaves the title
            // unchanged.
            string info = mainCtrl.ImportCfg();
            if (!string.IsNullOrEmpty(info))
                UpdateTitle(info);
            
        }

        private void BtnGenera_Click(object sender, EventArgs e)
        {
             mainCtrl.SaveCfg(null);
        }

        private void BtnInfo_Click(object sender, EventArgs e)
        {
            FrmInfo _frm = new FrmInfo();
            // Modal, so this handler blocks until the info box is closed.
            _frm.ShowDialog();
        }

        private void BtnClose_Click(object sender, EventArgs e)
        {
            // Close raises FormClosing, so the registry reset runs on this path as well.
            Close();
        }

        private void UpdateTitle(string filename)
        {
            string info1 = filename;
            if (string.IsNullOrEmpty(info1))
                info1 = "NoName";
            // With no file the title reads the product name followed by " - [NoName]".
            string title = Application.ProductName + " - [" + info1 + "]";
            this.Text = title;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Standard dispose pattern: managed components are released only when disposing is
            // true.
            if( disposing )
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Win.Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.BtnClose = new System.Windows.Forms.Button();
            this.BtnInfo = new System.Windows.Forms.Button();
            this.BtnGenera = new System.Windows.Forms.Button();
            this.BtnImportCfg = new System.Windows.Forms.Button();
            this.mainCtrl = new PxEtCatConfig.MainCtrl();
            this.SuspendLayout();
            // 
            // BtnClose
            // 
            this.BtnClose.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.BtnClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BtnClose.Image = global::PxEtCatConfig.Properties.Resources.exit;
            this.BtnClose.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.BtnClose.Location = new System.Drawing.Point(261, 3);
            this.BtnClose.Name = "BtnClose";
            this.BtnClose.Size = new System.Drawing.Size(80, 39);
            this.BtnClose.TabIndex = 8;
            this.BtnClose.Text = "Exit";
            this.BtnClose.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.BtnClose.UseVisualStyleBackColor = true;
            this.BtnClose.Click += new System.EventHandler(this.BtnClose_Click);
            // 
            // BtnInfo
            // 
            this.BtnInfo.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.BtnInfo.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BtnInfo.Image = global::PxEtCatConfig.Properties.Resources.about;
            this.BtnInfo.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.BtnInfo.Location = new System.Drawing.Point(175, 3);
            this.BtnInfo.Name = "BtnInfo";
            this.BtnInfo.Size = new System.Drawing.Size(80, 39);
            this.BtnInfo.TabIndex = 7;
            this.BtnInfo.Text = "Info";
            this.BtnInfo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.BtnInfo.UseVisualStyleBackColor = true;
            this.BtnInfo.Click += new System.EventHandler(this.BtnInfo_Click);
            // 
            // BtnGenera
            // 
            this.BtnGenera.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.BtnGenera.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BtnGenera.Image = global::PxEtCatConfig.Properties.Resources.disk_blue;
            this.BtnGenera.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.BtnGenera.Location = new System.Drawing.Point(89, 3);
            this.BtnGenera.Name = "BtnGenera";
            this.BtnGenera.Size = new System.Drawing.Size(80, 39);
            this.BtnGenera.TabIndex = 6;
            this.BtnGenera.Text = "Save";
            this.BtnGenera.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.BtnGenera.UseVisualStyleBackColor = true;
            this.BtnGenera.Click += new System.EventHandler(this.BtnGenera_Click);
            // 
            // BtnImportCfg
            // 
            this.BtnImportCfg.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.BtnImportCfg.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BtnImportCfg.Image = global::PxEtCatConfig.Properties.Resources.folder_out;
            this.BtnImportCfg.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.BtnImportCfg.Location = new System.Drawing.Point(3, 3);
            this.BtnImportCfg.Name = "BtnImportCfg";
            this.BtnImportCfg.Size = new System.Drawing.Size(80, 39);
            this.BtnImportCfg.TabIndex = 5;
            this.BtnImportCfg.Text = "Import";
            this.BtnImportCfg.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.BtnImportCfg.UseVisualStyleBackColor = true;
            this.BtnImportCfg.Click += new System.EventHandler(this.BtnImportCfg_Click);
            // 
            // mainCtrl
            // 
            this.mainCtrl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mainCtrl.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.mainCtrl.Location = new System.Drawing.Point(0, 43);
            this.mainCtrl.Name = "mainCtrl";
            this.mainCtrl.Size = new System.Drawing.Size(826, 415);
            this.mainCtrl.TabIndex = 0;
            // 
            // MainForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(826, 458);
            this.Controls.Add(this.BtnClose);
            this.Controls.Add(this.BtnInfo);
            this.Controls.Add(this.BtnGenera);
            this.Controls.Add(this.BtnImportCfg);
            this.Controls.Add(this.mainCtrl);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "MainForm";
            this.Text = "MainForm";
            this.ResumeLayout(false);

        }
        #endregion
	}

}
