/*
 * Loads the editor settings once from IECSettings.xml in the startup folder, keeps them in one
 * shared instance, and writes them back on request. The private constructor runs Init while the
 * static field is initialized, so anything read through Instance already holds either loaded
 * settings or defaults. Save writes the current object, rebuilds the Ladder pens and brushes, and
 * then notifies SettingsModified subscribers. A caller that replaces Ladder or VTB must do so
 * before it calls Save.
 */
using System;
using Velrazo.Core.Serialization;
using System.IO;
using System.Windows.Forms;

namespace ValmeTix.Forms.Editors
{
    /// <summary>
    /// Наладкi рэдактараў
    /// </summary>
    public sealed class ValmeTixEditorSettings
    {
        private static ValmeTixEditorSettings _instance = new ValmeTixEditorSettings();

        /// <summary>
        /// Экземпляр класу
        /// </summary>
        public static ValmeTixEditorSettings Instance { get { return _instance; } }

        private ValmeTixSettings _iecSettings = null;
                
        /// <summary>
        /// Канструктар
        /// </summary>
        private ValmeTixEditorSettings()
        {
            Init();
        }

        /// <summary>
        /// Ініцiалiзацыя
        /// </summary>
        private void Init()
        {
            PxXmlSerializer<ValmeTixSettings> serializeHelper = new PxXmlSerializer<ValmeTixSettings>();
            // Init and Save build the same path, so settings are read from and written to one file
            // next to the executable.
            string fileName = Application.StartupPath + Path.DirectorySeparatorChar + "IECSettings.xml";
            try
            {
                ValmeTixSettings sett = serializeHelper.Deserialize(fileName);
                // A null result is treated as a missing file: defaults are created and written
                // out, so the next start finds a file.
                if (sett == null)
                {
                    _iecSettings = new ValmeTixSettings();
                    serializeHelper.Serialize(_iecSettings, fileName); // Захаванне наладак у файл
                }
                else
                {
                    _iecSettings = sett;
                }
            }
            catch (Exception)
            {
                // Any load failure falls back to defaults, and a failed write of those defaults is
                // ignored so startup still goes on.
                _iecSettings = new ValmeTixSettings();
                try
                {
                    serializeHelper.Serialize(_iecSettings, fileName); // Захаванне наладак у файл
                }
                catch (Exception)
                {
                }
            }
            finally
            {
                // The finally block runs on every path, so the pens and brushes always match the
                // colors that were actually loaded, not the defaults set while the object was
                // built.
                _iecSettings.Ladder.Update();
            }
        }

        /// <summary>
        /// Захаванне наладак
        /// </summary>
        public void Save()
        {
            PxXmlSerializer<ValmeTixSettings> serializeHelper = new PxXmlSerializer<ValmeTixSettings>();
            string fileName = Application.StartupPath + Path.DirectorySeparatorChar + "IECSettings.xml";
            // If Serialize throws here, nothing catches it, and neither the pen rebuild nor the
            // event happens.
            serializeHelper.Serialize(_iecSettings, fileName); // Захаванне наладак у файл
            _iecSettings.Ladder.Update();
            RaiseSettingsModified();
        }

        /// <summary>
        /// Наладкi
        /// </summary>
        public ValmeTixSettings IECSettings
        {
            get { return _iecSettings; }
        }

        /// <summary>
        /// Адбылася змена наладак
        /// </summary>
        public event SettingsModified SettingsModified;

        /// <summary>
        /// Паведамленне аб змене наладак
        /// </summary>
        private void RaiseSettingsModified()
        {
            // The null check covers the case where nothing has subscribed yet.
            if (SettingsModified != null)
                SettingsModified(this, new ValmeTixDataEventArgs());
        }
    }
}
