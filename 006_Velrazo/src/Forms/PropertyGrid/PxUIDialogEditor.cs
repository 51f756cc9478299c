using System;
using System.ComponentModel;
using System.Drawing.Design;

namespace Velrazo.Forms.PropertyGrid
{
    /// <summary>
    /// Property grid editor that opens a modal dialog ("..." button); subclasses show the dialog
    /// in InternalEditValue and return the new value, or the old one when cancelled.
    /// </summary>
    public abstract class PxUIDialogEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            return InternalEditValue(context, provider, value);
        }

        protected abstract object InternalEditValue(ITypeDescriptorContext context, IServiceProvider provider, object value);
    }
}
