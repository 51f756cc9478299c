// Stand-in for PxMapi, the hand-off of an error report to the system mail client (Simple MAPI).
// No mail client is here: SendMailPopup writes the message it would have opened to a text file
// in the "PxMapiOutbox" folder of the temp directory, logs the file name and shows the message.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Velrazo.Core.Services.Log;

namespace Velrazo.Core.Networking.Mail
{
    public class PxMapi
    {
        private List<string> _to = new List<string>();
        private List<string> _attachments = new List<string>();

        /// <summary>
        /// Folder that receives one file per message.
        /// </summary>
        public static string OutboxFolder = Path.Combine(Path.GetTempPath(), "PxMapiOutbox");

        public void AddRecipientTo(string address)
        {
            _to.Add(address);
        }

        public void AddAttachment(string file)
        {
            _attachments.Add(file);
        }

        /// <summary>
        /// Returns the file written.
        /// </summary>
        public string SendMailPopup(string subject, string body)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("To: " + string.Join("; ", _to.ToArray()));
            sb.AppendLine("Subject: " + subject);
            foreach (string a in _attachments)
                sb.AppendLine("Attachment: " + a);
            sb.AppendLine();
            sb.AppendLine(body);
            Directory.CreateDirectory(OutboxFolder);
            string file = Path.Combine(OutboxFolder, "mail-" + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + ".txt");
            File.WriteAllText(file, sb.ToString());
            PxLogService.Info("PxMapi: messaggio scritto in " + file);
            MessageBox.Show(sb.ToString(), "PxMapi (" + file + ")");
            return file;
        }
    }
}
