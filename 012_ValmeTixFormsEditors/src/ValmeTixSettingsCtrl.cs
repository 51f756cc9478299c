using System;
using System.Windows.Forms;

namespace ValmeTix.Forms.Editors
{
    /// <summary>
    /// Закладка настроек IEC 61131-3
    /// </summary>
    public partial class ValmeTixSettingsCtrl : UserControl
    {
        private ValmeTixLDSettings _ldSett; // Настройки Ladder редактора
        private ValmeTixVTBSettings _vtbSett; // Настройки VTB редактора

        /// <summary>
        /// Конструктор
        /// </summary>
        public ValmeTixSettingsCtrl()
        {
            InitializeComponent();
           // The grid edits clones, so closing the page without Save leaves the live settings as
           // they were.
           _ldSett = ValmeTixEditorSettings.Instance.IECSettings.Ladder.Clone();
           _vtbSett = ValmeTixEditorSettings.Instance.IECSettings.VTB.Clone();
            rbVTBEditor.Checked = true;
            // The explicit call ensures the grid shows the VTB settings whether or not setting
            // Checked already raised the event.
            rbVTBEditor_CheckedChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// Сохранение настроек
        /// </summary>
        public void Save()
        {
            // After this, the global settings and this control share the same instances. Later
            // grid edits therefore affect live settings directly, even before the next Save.
            ValmeTixEditorSettings.Instance.IECSettings.Ladder = _ldSett;
            ValmeTixEditorSettings.Instance.IECSettings.VTB = _vtbSett;
            // Writes the file, rebuilds the ladder pens and brushes, and raises SettingsModified.
            ValmeTixEditorSettings.Instance.Save();
        }
        /// <summary>
        /// Обработка контрола VTB редактора
        /// </summary>
        private void rbVTBEditor_CheckedChanged(object sender, EventArgs e)
        {
            pgSettings.SelectedObject = _vtbSett;
        }

        /// <summary>
        /// Обработка контрола Ladder редактора
        /// </summary>
        private void rbLadderEditor_CheckedChanged(object sender, EventArgs e)
        {
            pgSettings.SelectedObject = _ldSett;
        }
    }
}
