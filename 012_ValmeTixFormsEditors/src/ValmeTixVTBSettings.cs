using System.Drawing;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Drawing.Design;
using Velrazo.Core.Serialization;

namespace ValmeTix.Forms.Editors
{
    /// <summary>
    /// VTB рэдактра наладкi
    /// </summary>
    public class ValmeTixVTBSettings
    {
        /// <summary>
        /// Канструктар
        /// </summary>
        public ValmeTixVTBSettings()
        {
            // Line numbers, auto-indentation and intellisense are all on by default, with Courier
            // New 10 as the font.
            ShowIntellisense = true;
            UseAutoindentation = true;
            ShowLinesNumbers = true;
            // The list opens 500 ms after a fragment of 2 characters is typed.
            TimeForIntellisense = 500;
            CharNumForIntellisense = 2;
            Font = new Font("Courier new",10);
        }

        /// <summary>
        /// Канструктар копii
        /// </summary>
        /// <param name="sett"></param>
        public ValmeTixVTBSettings(ValmeTixVTBSettings sett)
        {
            ShowIntellisense = sett.ShowIntellisense;
            UseAutoindentation = sett.UseAutoindentation;
            ShowLinesNumbers = sett.ShowLinesNumbers;
            TimeForIntellisense = sett.TimeForIntellisense;
            CharNumForIntellisense = sett.CharNumForIntellisense;
            // Only family and size carry over. Style falls back to regular, and the unit falls
            // back to points.
            Font = new Font(sett.Font.FontFamily, sett.Font.Size);
        }

        /// <summary>
        /// Стварэньне копii
        /// </summary>
        /// <returns></returns>
        public ValmeTixVTBSettings Clone()
        {
            // The settings page edits this independent copy until it saves.
            return new ValmeTixVTBSettings(this);
        }
        /// <summary>
        /// Паказаць нумары радкоў
        /// </summary>
        public bool ShowLinesNumbers { get; set; }
        /// <summary>
        /// Выкарыстоўваць аўтаадступ
        /// </summary>
        public bool UseAutoindentation { get; set; }
        /// <summary>
        /// Раскрываючыя спiсы
        /// </summary>
        public bool ShowIntellisense { get; set; }
        /// <summary>
        /// Затрымка раскрываючага спiсу, мс
        /// </summary>
        public int TimeForIntellisense { get; set; }
        /// <summary>
        /// Колькасць сiмвалаў для раскрываючага спiсу
        /// </summary>
        public int CharNumForIntellisense { get; set; }
        /// <summary>
        /// Шрыфт рэдактара
        /// </summary>
        [Editor(typeof(ValmeTixFontUITypeEditor), typeof(UITypeEditor))]
        [XmlIgnore]
        public Font Font { get; set; }

        #region XmlIgnore fields
        /// <summary>
        /// CLR serializer
        /// </summary>
        [Browsable(false)]
        [XmlElement("Font")]
        public string XmlFont
        {
            // Font is excluded from XML and is carried as a string under the element Font. The
            // bool properties serialize as they are.
            get { return PxXmlFontSerializerConverter.Serialize(Font); }
            set
            {
                try
                {
                    // A value that cannot be parsed keeps the previous font.
                    Font = PxXmlFontSerializerConverter.Deserialize(value);
                }
                catch
                {
                }
            }
        }
        #endregion
    }
}
