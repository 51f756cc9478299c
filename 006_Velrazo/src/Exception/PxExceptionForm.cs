using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Velrazo.Core.Networking.Mail;
using System.IO;
using Velrazo.Core.Services.Log;

namespace Velrazo.Exceptions
{
    /// <summary>
    /// Chiudi and Invia close the modal dialog with Cancel, Continua with OK; the caller decides
    /// what each means.
    /// </summary>
    internal class PxExceptionForm : Form
    {
        private System.Exception _exception = null;

        private IContainer components = null;
        private Button btnClose;
        private Button btnContinue;
        private Label lbDescr;
        private RichTextBox rtbExceptionText;
        private Label lbRequest;
        private Button btnCopia;
        private Button btnInvia;

        public PxExceptionForm()
        {
            InitializeComponent();
        }

        public System.Exception Exception
        {
            get
            {
                return _exception;
            }
            set
            {
                // Each assignment rebuilds the text and rewrites the report file.
                _exception = value;
                UpdateExceptionData();
            }
        }

        protected string ExceptionText
        {
            get
            {
                return rtbExceptionText.Text;
            }
            set
            {
                rtbExceptionText.Text = value;
            }
        }

        protected virtual void UpdateExceptionData ()
        {
            // No file is written for a null exception.
            if (Exception == null)
            {
                ExceptionText = "Oggetto eccezione non valido";
                return;
            }

            string strOut =
                "Messaggio : " + Exception.Message + "\r\n" +
                "Sorgente : " + Exception.Source + "\r\n" +
                "\r\n" +
                "---------------------------------------------\r\n" +
                "\r\n" +
                "Stack delle chiamate :\r\n" +
                Exception.StackTrace +
                "\r\n" +
                "\r\n" +
                "---------------------------------------------\r\n";

            ExceptionText = strOut;
            // Written after the text is set, since the file copies ExceptionText.
            GenerateFile(PxExceptionManager.FileName);
        }

        private void btnCopia_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(ExceptionText);
        }

        private void btnInvia_Click(object sender, EventArgs e)
        {
            PxBodyForm _bodyForm = new PxBodyForm();
            _bodyForm.StartPosition = FormStartPosition.CenterScreen;
            _bodyForm.Message = "";
            // On cancel MailBody keeps its previous value.
            if (_bodyForm.ShowDialog() == DialogResult.OK)
            {
                PxExceptionManager.MailBody = _bodyForm.Message;
            }

            try
            {
                // RaiseSendData is true whenever a handler is attached, even if nothing is sent;
                // PxExceptionManager always attaches one, so the MAPI popup only runs for forms
                // shown without it.
                if (!RaiseSendData(PxExceptionManager.MailTo,
                    PxExceptionManager.MailSubject,
                    PxExceptionManager.MailBody,
                    PxExceptionManager.FileName))
                {
                    // Overwrites the static MailBody, so it carries to later dialogs; uses the
                    // typed text even when the body form was cancelled.
                    PxExceptionManager.MailBody = "Application : " + Application.ProductName 
                        + "\nVersion : " + Application.ProductVersion 
                        + "\n-----------------------------------------------\n" 
                        + _bodyForm.Message;
                    PxMapi _mapi = new PxMapi();
                    _mapi.AddAttachment(PxExceptionManager.FileName);
                    _mapi.AddRecipientTo(PxExceptionManager.MailTo);
                    _mapi.SendMailPopup(PxExceptionManager.MailSubject, PxExceptionManager.MailBody);
                }
                Close();
            }
            catch (System.Exception ex)
            {
                PxLogService.Error(ex.Message,ex);
                MessageBox.Show(ex.Message);
                lbRequest.Text = "Errore nell'invio della posta";
            }
      }

      private void GenerateFile(string str)
      {
          if (string.IsNullOrEmpty(str)) return;
          // Overwrites any existing file.
          StreamWriter _sw = new StreamWriter(str);
          _sw.WriteLine("-------------------------------------");
          _sw.WriteLine(this.ExceptionText);
          _sw.Flush();
          _sw.Close();
      }

      public event SendData SendData;
      protected bool RaiseSendData(string mailto, string mailobject, string mailbody, string attachname)
      {
          // Reports only whether a handler existed, not whether sending worked.
          if (SendData == null) return false;
          SendData(this, mailto, mailobject, mailbody, attachname);
          return true;
      }

      protected override void Dispose(bool disposing)
      {
          if (disposing && (components != null))
          {
              components.Dispose();
          }
          base.Dispose(disposing);
      }

      private void InitializeComponent()
      {
          this.btnClose = new Button();
          this.btnContinue = new Button();
          this.lbDescr = new Label();
          this.rtbExceptionText = new RichTextBox();
          this.lbRequest = new Label();
          this.btnCopia = new Button();
          this.btnInvia = new Button();
          this.SuspendLayout();
          // 
          // btnClose
          // 
          this.btnClose.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
          this.btnClose.DialogResult = DialogResult.Cancel;
          this.btnClose.Font = new Font("Microsoft Sans Serif", 14.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
          this.btnClose.Location = new Point(350, 36);
          this.btnClose.Name = "btnClose";
          this.btnClose.Size = new Size(97, 31);
          this.btnClose.TabIndex = 0;
          this.btnClose.Text = "Chiudi";
          this.btnClose.UseVisualStyleBackColor = true;
          // 
          // btnContinue
          // 
          this.btnContinue.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Right)));
          this.btnContinue.DialogResult = DialogResult.OK;
          this.btnContinue.Font = new Font("Microsoft Sans Serif", 14.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
          this.btnContinue.Location = new Point(350, 73);
          this.btnContinue.Name = "btnContinue";
          this.btnContinue.Size = new Size(97, 31);
          this.btnContinue.TabIndex = 1;
          this.btnContinue.Text = "Continua";
          this.btnContinue.UseVisualStyleBackColor = true;
          // 
          // lbDescr
          // 
          this.lbDescr.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
          this.lbDescr.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
          this.lbDescr.Location = new Point(12, 9);
          this.lbDescr.Name = "lbDescr";
          this.lbDescr.Size = new Size(435, 24);
          this.lbDescr.TabIndex = 2;
          this.lbDescr.Text = "Si è verificata questa eccezione non gestita :";
          // 
          // rtbExceptionText
          // 
          this.rtbExceptionText.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
          this.rtbExceptionText.BackColor = SystemColors.Window;
          this.rtbExceptionText.Location = new Point(15, 36);
          this.rtbExceptionText.Name = "rtbExceptionText";
          this.rtbExceptionText.ReadOnly = true;
          this.rtbExceptionText.Size = new Size(329, 215);
          this.rtbExceptionText.TabIndex = 3;
          this.rtbExceptionText.Text = "";
          this.rtbExceptionText.WordWrap = false;
          // 
          // lbRequest
          // 
          this.lbRequest.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right)));
          this.lbRequest.Location = new Point(13, 259);
          this.lbRequest.Name = "lbRequest";
          this.lbRequest.Size = new Size(331, 27);
          this.lbRequest.TabIndex = 4;
          this.lbRequest.Text = "Premere 'Chiudi' per uscire dal programma, altrimenti premere 'Continua'";
          // 
          // btnCopia
          // 
          this.btnCopia.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
          this.btnCopia.Font = new Font("Microsoft Sans Serif", 14.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
          this.btnCopia.Location = new Point(350, 220);
          this.btnCopia.Name = "btnCopia";
          this.btnCopia.Size = new Size(97, 31);
          this.btnCopia.TabIndex = 5;
          this.btnCopia.Text = "Copia";
          this.btnCopia.UseVisualStyleBackColor = true;
          this.btnCopia.Click += new EventHandler(this.btnCopia_Click);
          // 
          // btnInvia
          // 
          this.btnInvia.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
          this.btnInvia.DialogResult = DialogResult.Cancel;
          this.btnInvia.Font = new Font("Microsoft Sans Serif", 14.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
          this.btnInvia.Location = new Point(350, 183);
          this.btnInvia.Name = "btnInvia";
          this.btnInvia.Size = new Size(97, 31);
          this.btnInvia.TabIndex = 6;
          this.btnInvia.Text = "Invia";
          this.btnInvia.UseVisualStyleBackColor = true;
          this.btnInvia.Click += new EventHandler(this.btnInvia_Click);
          // 
          // PxExceptionForm
          // 
          this.AutoScaleDimensions = new SizeF(6F, 13F);
          this.AutoScaleMode = AutoScaleMode.Font;
          this.ClientSize = new Size(459, 295);
          this.Controls.Add(this.btnInvia);
          this.Controls.Add(this.btnCopia);
          this.Controls.Add(this.lbRequest);
          this.Controls.Add(this.rtbExceptionText);
          this.Controls.Add(this.lbDescr);
          this.Controls.Add(this.btnContinue);
          this.Controls.Add(this.btnClose);
          this.MaximizeBox = false;
          this.MinimizeBox = false;
          this.Name = "PxExceptionForm";
          this.ShowIcon = false;
          this.StartPosition = FormStartPosition.CenterParent;
          this.Text = "Eccezione";
          this.ResumeLayout(false);
      }

    }
}
