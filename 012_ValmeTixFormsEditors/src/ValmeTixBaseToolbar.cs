using System;
using System.Windows.Forms;
using ValmeTix.Data;

namespace ValmeTix.Forms.Editors
{
    /// <summary>
    /// Базавы класс для паказу адмысловых тулбараў у залежнасцi ад рэдактара
    /// </summary>
    public class ValmeTixBaseToolbar : ToolStrip
    {
        /// <summary>
        /// Правайдар тулбара
        /// </summary>
        protected IValmeTixToolbarProvider _provider;

        /// <summary>
        /// Канструктар
        /// </summary>
        public ValmeTixBaseToolbar()
        {
        }

        /// <summary>
        /// Правайдар тулбара
        /// </summary>
        public IValmeTixToolbarProvider Provider
        {
            // Write-only. The old provider is unhooked before the new one is hooked, so the
            // toolbar listens to one provider at most and the replaced provider keeps no reference
            // to it. Null just detaches.
            set 
            {
                if (_provider != null)
                    _provider.DocumentActivated -= new DocumentActivated(Provider_DocumentActivated);
                _provider = value;
                if (_provider != null)
                    _provider.DocumentActivated += new DocumentActivated(Provider_DocumentActivated);
            }
        }

        /// <summary>
        /// Опрацоўка створэння канторала
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            // Initialize runs after the base creation handling, so overrides work on a control
            // that already exists.
            Initialize();
        }

        /// <summary>
        /// Спроба ініцiалiзацыi асноўных наладак толбараў
        /// </summary>
        protected virtual void Initialize()
        {
        }

        /// <summary>
        /// Абнаўленне саступнасьцi квапак
        /// </summary>
        /// <param name="obj"></param>
        protected virtual void UpdateState(object obj)
        {

        }

        /// <summary>
        /// Адпрацоўка актывацыi рэдактара
        /// </summary>
        /// <param name="sender">Об"ект якi выклiкаў падзею</param>
        /// <param name="document">Рэдактар</param>
        protected void Provider_DocumentActivated(object sender, object document)
        {
            // Each activation lets derived toolbars recompute button availability for the editor
            // that just became active.
            UpdateState(document);
        }

        /// <summary>
        /// Адпрацоўка натыску на кнопку
        /// </summary>
        /// <param name="sender">Об"ект якi выклiкаў падзею</param>
        /// <param name="e">Параметры падзеi</param>
        protected void Btn_Click(object sender,EventArgs e)
        {
            // Only a ToolStripButton whose Tag holds a boxed int command index raises
            // EditorCommand. Any other sender, or a null Tag, is ignored.
            ToolStripButton button = sender as ToolStripButton;
            if (button == null)
                return;
            if (button.Tag == null)
                return;
            // A Tag of another type throws on unboxing. That exception is swallowed, and so is any
            // exception from EditorCommand handlers.
            try
            {
                int cmdIndex = (int)button.Tag;
                RaiseEditorCommand(new ValmeTixEditorEventArgs(cmdIndex));
            }
            catch
            {
                // Немагчыма
            }
        }

        /// <summary>
        /// Падзея выкананьня инструкцыі рэдактара
        /// </summary>
        public event EditorCommand EditorCommand;
        /// <summary>
        /// Выклiк падзеi выкананьня инструкцыі рэдактара
        /// </summary>
        /// <param name="e">Параметры выкананьня инструкцыі рэдактара</param>
        protected void RaiseEditorCommand(ValmeTixEditorEventArgs e)
        {
            // With no subscribers, the command is dropped.
            if (EditorCommand != null)
                EditorCommand(this,e);
        }
    }
}
