using System.Drawing.Design;
using System.Xml.Serialization;

namespace ValmeTix.Forms.Editors
{
    /// <summary>
    /// Наладкi
    /// </summary>
    public class ValmeTixSettings
    {
        /// <summary>
        /// Канструктар
        /// </summary>
        public ValmeTixSettings()
        {
            // Both sections start non-null. When the serializer builds through this constructor,
            // sections missing from the file keep these defaults.
            Ladder = new ValmeTixLDSettings();
            VTB = new ValmeTixVTBSettings();
        }

        /// <summary>
        /// Наладкi Ladder рэдактара
        /// </summary>
        public ValmeTixLDSettings Ladder { get; set; }
        /// <summary>
        /// Наладкi VTB рэдактара
        /// </summary>
        public ValmeTixVTBSettings VTB { get; set; }
    }
}
