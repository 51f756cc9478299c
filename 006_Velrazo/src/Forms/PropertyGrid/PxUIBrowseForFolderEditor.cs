/*
 * Property-grid dialog editor that lets the user pick a folder. It returns the chosen path, or the
 * incoming value unchanged when the dialog is cancelled or the selected path does not exist.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;
using System.IO;


namespace Velrazo.Forms.PropertyGrid
{
    public class PxUIBrowseForFolderEditor : PxUIDialogEditor
    {
        protected override object InternalEditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            FolderBrowserDialog dlg = new FolderBrowserDialog();

            if (dlg.ShowDialog() == DialogResult.OK && Directory.Exists(dlg.SelectedPath))
            {
                value = dlg.SelectedPath;
            }

            return value;
        }
    }
}
