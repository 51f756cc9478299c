/*
 * Property-grid dialog editor that opens a file picker seeded with the current value. It returns
 * the picked path only if the user confirmed and the file exists; otherwise the original value
 * comes back.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;
using System.IO;


namespace Velrazo.Forms.PropertyGrid
{
    public class PxUIFileEditor : PxUIDialogEditor
    {
        protected override object InternalEditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            FileDialog dlg = new OpenFileDialog();
            dlg.CheckFileExists = true;
            dlg.CheckPathExists = true;
            dlg.Title = "Select Filename";
            // A non-string value becomes null here, so the dialog starts with no file name.
            dlg.FileName = value as string;
            dlg.Filter = "All Files (*.*)|*.*";

            if (dlg.ShowDialog() == DialogResult.OK && File.Exists(dlg.FileName))
            {
                value = dlg.FileName;
            }

            return value;
        }
    }
}
