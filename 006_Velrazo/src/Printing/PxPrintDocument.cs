/*
 * Extends PrintDocument so that a subclass draws by overriding three virtual hooks instead of
 * attaching events. It also adds helpers that show the standard print, page setup and preview
 * dialogs bound to this document. The constructor routes BeginPrint, PrintPage and EndPrint to
 * BeginPrintDocument, PrintPageDocument and EndPrintDocument.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Velrazo.Printing
{
    public class PxPrintDocument : PrintDocument
    {
        public PxPrintDocument()
        {
            BeginPrint += This_BeginPrint;
            PrintPage += This_PrintPage;
            EndPrint += This_EndPrint;
        }

        /// <summary>
        /// With setup true, cancelling the print dialog stops before Print. With setup false, it
        /// prints straight to the current PrinterSettings.
        /// </summary>
        public virtual void PrintDocument(bool setup)
        {
            if (setup)
            {
                if (!PrintSetup())
                    return;
            }

            Print();
        }
        public virtual bool PrintSetup()
        {
            var dlg = new PrintDialog();
            // Binding the document lets the dialog write the chosen printer into this document's
            // PrinterSettings when the user confirms.
            dlg.Document = this;

            if (dlg.ShowDialog() != DialogResult.OK)
                return false;

            return true;
        }
        public virtual bool PageSetup()
        {
            var dlg = new PageSetupDialog();
            dlg.Document = this;

            return dlg.ShowDialog() == DialogResult.OK;
        }
        /// <summary>
        /// The preview raises the same begin, page and end events, so the overridden hooks also
        /// draw the preview.
        /// </summary>
        public virtual void PrintPreview()
        {
            var dlg = new PrintPreviewDialog
            {
                AutoScrollMargin = new Size(0, 0),
                AutoScrollMinSize = new Size(0, 0),
                ClientSize = new Size(400, 300),
                Document = this,
                Enabled = true,
                Name = "printPreviewDialog1",
                Visible = false
            };

            dlg.ShowDialog();
        }

        protected void This_BeginPrint(object sender, PrintEventArgs e)
        {
            BeginPrintDocument(e);
        }
        protected void This_PrintPage(object sender, PrintPageEventArgs e)
        {
            PrintPageDocument(e);
        }
        protected void This_EndPrint(object sender, PrintEventArgs e)
        {
            EndPrintDocument(e);
        }

        protected virtual void BeginPrintDocument(PrintEventArgs e) { }
        /// <summary>
        /// An override must set e.HasMorePages to true to get another page; left at its default of
        /// false, printing stops after this page.
        /// </summary>
        protected virtual void PrintPageDocument(PrintPageEventArgs e) { }
        protected virtual void EndPrintDocument(PrintEventArgs e) { }
    }
}
