using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ValmeTix.Forms.Editors
{
    /// <summary>
    /// Рэдактар шрыфта для наладак рэдактара
    /// </summary>
    class ValmeTixFontUITypeEditor : UITypeEditor
    {
        /// <summary>
        /// Выкарыстоўваем дыялогавае акно для ўвода
        /// </summary>
        /// <param name="context">Канстэкст</param>
        /// <returns>Метад рэдагаваньня</returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Modal makes the property grid show a button that opens the dialog, rather than a
            // dropdown.
            return UITypeEditorEditStyle.Modal;
        }
        
        /// <summary>
        /// Адбывецца выклiк дыялогавага акна для ўводу шрыфта
        /// </summary>
        /// <param name="context">Канстэкст</param>
        /// <param name="provider">Аб"ект якi выклiкаў метад EditValue</param>
        /// <param name="value">Аб"ект для рэдагавання</param>
        /// <returns>Шрыфт</returns>
        public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
            FontDialog dlg = new FontDialog();
            dlg = new FontDialog();
            // Only fixed-pitch fonts are offered, to suit the code editors. Effects, colour and
            // script are hidden because the settings keep only family and size.
            dlg.FixedPitchOnly = true;
            dlg.ShowEffects = false;
            dlg.ShowColor = false;
            dlg.AllowScriptChange = false;
            // The current font is preselected when the value is a Font.
            Font lbFont = value as Font;
            if (lbFont != null)
                dlg.Font = lbFont;
            if (dlg.ShowDialog() == DialogResult.OK)
                return dlg.Font;
            // On cancel, the base implementation returns the value unchanged.
            return base.EditValue(context,provider,value);
        }
    }
}
