/*
 * Builds the shell around an editor: a toolbar base that turns button clicks into numbered
 * commands and refreshes when its provider activates a document, a factory that picks a ladder or
 * text editor for each POU, and a single settings object. That object reads IECSettings.xml from
 * the startup folder once and falls back to defaults when loading fails. On Save it rewrites the
 * file, updates the ladder section and notifies subscribers.
 */
using System;
using System.Windows.Forms;
using ValmeTix.Data;
using System.IO;
using VTB2.Debugger;
using Velrazo.Core.Serialization;
using ValmeTix.Editors;
using ValmeTix.Forms.Editors.Text.VTB;
using ValmeTix.Forms.Editors.Graphic.LD;

namespace ValmeTix.Forms.Editors
{
    public class ValmeTixBaseToolbar : ToolStrip
    {
        /// <summary>
        /// The only provider whose DocumentActivated event this toolbar hears; it is null until
        /// Provider is set.
        /// </summary>
        protected IValmeTixToolbarProvider _provider = null;
        public ValmeTixBaseToolbar()
        {
        }

        /// <summary>
        /// Detaches from the old provider before attaching to the new one, so the toolbar never
        /// reacts to two providers at once; assigning null only detaches.
        /// </summary>
        public IValmeTixToolbarProvider Provider
        {
            set
            {
                if (_provider != null)
                {
                    _provider.DocumentActivated -= Provider_DocumentActivated;
                }

                _provider = value;

                if (_provider != null)
                {
                    _provider.DocumentActivated += Provider_DocumentActivated;
                }
            }
        }

        /// <summary>
        /// Initialize runs here rather than in the constructor, so overrides can use fields that
        /// the subclass constructor has already set.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            Initialize();
        }

        protected virtual void Initialize()
        {
        }

        protected virtual void UpdateState(object obj)
        {
        }

        protected void Provider_DocumentActivated(object sender, object document)
        {
            UpdateState(document);
        }

        protected void Btn_Click(object sender, EventArgs e)
        {
            ToolStripButton btn = sender as ToolStripButton;
            if (btn == null)
            {
                return;
            }

            if (btn.Tag == null)
            {
                return;
            }

            try
            {
                // The Tag must be a boxed int: a Tag of 5 raises command 5, while a string or long
                // fails to unbox and the click is dropped. Exceptions thrown by EditorCommand
                // handlers are swallowed by the same catch.
                int id = (int)btn.Tag;
                RaiseEditorCommand(new ValmeTixEditorEventArgs(id));
            }
            catch
            {
                return;
            }
        }

        public event EditorCommand EditorCommand;
        protected void RaiseEditorCommand(ValmeTixEditorEventArgs e)
        {
            if (EditorCommand != null)
            {
                EditorCommand(this, e);
            }
        }
    }

    public class ValmeTixEditorFactory
    {
        /// <summary>
        /// A null POU yields null rather than an exception, so callers must check the result.
        /// </summary>
        public static IValmeTixEditor CreateEditor(ValmeTixPOU pou)
        {
            if (pou == null)
            {
                return null;
            }

            // Every source type other than ladder gets the text editor, in the wrapper whose save
            // command writes the text back to the POU.
            ValmeTixPOUSourceType type = pou.SourceType;
            if (type == ValmeTixPOUSourceType.iecLD)
            {
                return new ValmeTixLDEditor();
            }

            return new PxVTBTextCodeEditor();
        }
    }

    /// <summary>
    /// The static field builds the only instance on first use, so the file is read once and later
    /// edits to it are not reread.
    /// </summary>
    public sealed class ValmeTixEditorSettings
    {
        private static ValmeTixEditorSettings _instance = new ValmeTixEditorSettings();
        private ValmeTixSettings _iecSettings = null;

        private ValmeTixEditorSettings()
        {
            Init();
        }

        private void Init()
        {
            var deserializer = new PxXmlSerializer<ValmeTixSettings>();
            string path = System.Windows.Forms.Application.StartupPath + System.IO.Path.DirectorySeparatorChar + "IECSettings.xml";
            
            try
            {
                var settings = deserializer.Deserialize(path);
                // A null result gets defaults, which are written back to the same path.
                if (settings != null)
                {
                    _iecSettings = settings;
                }
                else
                {
                    _iecSettings = new ValmeTixSettings();
                    deserializer.Serialize(_iecSettings, path);
                }
            }
            catch (Exception)
            {
                // Any load failure also falls back to defaults; if writing them fails too, the
                // in-memory defaults are kept and the write is not retried.
                _iecSettings = new ValmeTixSettings();
                try
                {
                    deserializer.Serialize(_iecSettings, path);
                }
                catch (Exception)
                {
                    return;
                }
                return;
            }
            finally
            {
                // Runs on every path, including both returns in the catch, and _iecSettings is
                // non-null here on each of them.
                _iecSettings.Ladder.Update();
            }
        }

        /// <summary>
        /// If Serialize throws, the exception reaches the caller, and neither the ladder update nor
        /// SettingsModified happens.
        /// </summary>
        public void Save()
        {
            var serializer = new PxXmlSerializer<ValmeTixSettings>();
            string path = System.Windows.Forms.Application.StartupPath + System.IO.Path.DirectorySeparatorChar + "IECSettings.xml";

            serializer.Serialize(_iecSettings, path);

            _iecSettings.Ladder.Update();

            RaiseSettingsModified();
        }

        public static ValmeTixEditorSettings Instance
        {
            get { return _instance; }
        }

        public ValmeTixSettings IECSettings
        {
            get { return _iecSettings; }
        }

        public event SettingsModified SettingsModified;
        private void RaiseSettingsModified()
        {
            if (SettingsModified != null)
            {
                SettingsModified(this, new ValmeTixDataEventArgs());
            }
        }
    }

    /// <summary>
    /// Every section is created here, so a default object has no null sections.
    /// </summary>
    public class ValmeTixSettings
    {
        public ValmeTixSettings()
        {
            General = new ValmeTixGeneralSettings();
            Ladder = new ValmeTixLDSettings();
            VTB = new ValmeTixVTBSettings();
        }

        public ValmeTixGeneralSettings General { get; set; }
        public ValmeTixLDSettings Ladder { get; set; }
        public ValmeTixVTBSettings VTB { get; set; }
    }

    public class ValmeTixGeneralSettings
    {
        public ValmeTixGeneralSettings()
        {
            DebugInterval = 100;
        }

        public int DebugInterval { get; set; }
    }
}
