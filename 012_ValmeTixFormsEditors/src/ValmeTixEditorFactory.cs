/*
 * Picks an editor for a ValmeTixPOU by its SourceType. LD sources get ValmeTixLDEditor, every
 * other type gets PxVTBTextEditor, and a null pou yields null.
 */
using System.Windows.Forms;
using ValmeTix.Data;
using ValmeTix.Forms.Editors.Graphic;
using ValmeTix.Editors;
using ValmeTix.Forms.Editors.Text.VTB;
using ValmeTix.Forms.Editors.Graphic.LD;

namespace ValmeTix.Forms.Editors
{
    /// <summary>
    /// Фабрыка рэдактараў
    /// </summary>
    public class ValmeTixEditorFactory
    {
        /// <summary>
        /// Стварэньне рэдактара
        /// </summary>
        /// <param name="pou">ПАЕ</param>
        /// <returns>Рэдактар</returns>
        public static IValmeTixEditor CreateEditor(ValmeTixPOU pou)
        {
            // Callers must be ready for a null editor here.
            if (pou == null)
                return null;
            if (pou.SourceType == ValmeTixPOUSourceType.LD) // Ladder
                return new ValmeTixLDEditor();
            return new PxVTBTextEditor();
        }
    }
}
