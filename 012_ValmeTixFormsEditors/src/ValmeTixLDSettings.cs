/*
 * Holds the Ladder editor's display settings (colors, grid cell size, grid line mode and font)
 * together with the pens and brushes built from them for drawing. Colors and font are marked
 * XmlIgnore and go to XML as strings through the Xml* properties. The property grid shows the
 * typed properties and hides the string and drawing ones with Browsable(false). Pens and brushes
 * are derived state: Update disposes the old ones and builds new ones from the current colors, so
 * it must run after colors change, as the constructor, ValmeTixEditorSettings.Init and
 * ValmeTixEditorSettings.Save do.
 */
using System.Drawing;
using Velrazo.Core.Serialization;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Drawing.Design;

namespace ValmeTix.Forms.Editors
{
    /// <summary>
    /// Наладкi LD рэдактара
    /// </summary>
    public class ValmeTixLDSettings
    {
        /// <summary>
        /// Канструктар
        /// </summary>
        public ValmeTixLDSettings()
        {
            // These defaults also stand for any value that is missing from the XML or fails to
            // parse, since the Xml* setters leave a property unchanged on error.
            GridCellSize = new Size(70,40);
            GridLines = ValmeTixShowGridLine.Both;
            BorderObjectColor = Color.Black;
            GridColor = Color.LightGray;
            HeaderColor = Color.LightGray;
            HeaderSelectedColor = Color.Red;
            CommentColor = Color.Green;
            // An alpha of 30 out of 255 makes the selection fill a faint translucent black, so the
            // selected object stays visible underneath.
            SelectedObjectColor = Color.FromArgb(30,Color.Black);
            Font = new Font("Courier New",10);
            // Update must come after every color is set, because it reads those colors to build
            // the pens and brushes.
            Update(); // Абнаўленне пэндаляў i пэндзлаў
        }

        /// <summary>
        /// Канструктар копii
        /// </summary>
        /// <param name="sett"></param>
        public ValmeTixLDSettings(ValmeTixLDSettings sett)
        {
            // The copy constructor copies only the editable values. Its pens and brushes stay null
            // until Update is called, which ValmeTixEditorSettings.Save does after the copy
            // becomes the live Ladder settings.
            GridCellSize = new Size(sett.GridCellSize.Width, sett.GridCellSize.Height);
            GridLines = sett.GridLines;
            BorderObjectColor = sett.BorderObjectColor;
            GridColor = sett.GridColor;
            HeaderColor = sett.HeaderColor;
            HeaderSelectedColor = sett.HeaderSelectedColor;
            CommentColor = sett.CommentColor;
            SelectedObjectColor = sett.SelectedObjectColor;
            // A new Font is built from the family and size, so the copy does not share a Font
            // object with the source.
            Font = new Font(sett.Font.FontFamily,sett.Font.Size);
        }

        /// <summary>
        /// Стварэньне копii
        /// </summary>
        /// <returns></returns>
        public ValmeTixLDSettings Clone()
        {
            // ValmeTixSettingsCtrl edits such a clone in its property grid, so changes reach the
            // live settings only when its Save assigns the clone back.
            return new ValmeTixLDSettings(this);
        }

        /// <summary>
        /// Пяро сеткi
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public Pen GridPen { get { return _gridPen; } }
        /// <summary>
        /// Each pen and brush field below is owned by this object: Update creates it, and Dispose
        /// or the next Update releases it.
        /// </summary>
        protected Pen _gridPen;

        /// <summary>
        /// Пэндзаль для загалоўка налады
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public Brush NetworkHeaderBrush { get { return _networkHeaderBrush; } }
        /// <summary>
        /// Filled with HeaderColor.
        /// </summary>
        protected Brush _networkHeaderBrush;

        /// <summary>
        /// Пэндзаль для загалоўка вылучанай налады
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public Brush NetworkSelectedBrush { get { return _networkSelectedBrush; } }
        /// <summary>
        /// Filled with HeaderSelectedColor.
        /// </summary>
        protected Brush _networkSelectedBrush;

        /// <summary>
        /// Пяро аб"екту
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public Pen ObjectPen { get { return _objectPen; } }
        /// <summary>
        /// Drawn in BorderObjectColor, the same color as ObjectBrush.
        /// </summary>
        protected Pen _objectPen;

        /// <summary>
        /// Пэндзаль для аб"екту
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public Brush ObjectBrush { get { return _objectBrush; } }
        protected Brush _objectBrush;

        /// <summary>
        /// Пэндзаль для вылучанага аб"екту
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public Brush ObjectSelectedBrush { get { return _objectSelectedBrush; } }
        /// <summary>
        /// Filled with SelectedObjectColor, which by default is translucent.
        /// </summary>
        protected Brush _objectSelectedBrush;

        /// <summary>
        /// Пэндзаль для ўключанага кантакту ў рэжыме адладкі
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public Brush ObjectDebugOnBrush { get { return _objectDebugOnBrush; } }
        /// <summary>
        /// This brush and ObjectDebugOutputOnBrush use a fixed color, so no settings property or
        /// XML element changes them.
        /// </summary>
        protected Brush _objectDebugOnBrush;

        /// <summary>
        /// Пэндзаль для ўключанай шпулькi ў рэжыме адладкі
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public Brush ObjectDebugOutputOnBrush { get { return _objectDebugOutputOnBrush; } }
        protected Brush _objectDebugOutputOnBrush;


        /// <summary>
        /// Шрыфт рэдактара
        /// </summary>
        [Editor(typeof(ValmeTixFontUITypeEditor), typeof(UITypeEditor))]
        [XmlIgnore]
        public Font Font { get; set; }
        /// <summary>
        /// Колер сеткi
        /// </summary>
        [XmlIgnore]
        public Color GridColor { get; set; }
        /// <summary>
        /// Колер загалоўка
        /// </summary>
        [XmlIgnore]
        public Color HeaderColor { get; set; }
        /// <summary>
        /// Колер вылучанага загалоўка
        /// </summary>
        [XmlIgnore]
        public Color HeaderSelectedColor { get; set; }
        /// <summary>
        /// Колер абрамкi аб"екту
        /// </summary>
        [XmlIgnore]
        public Color BorderObjectColor { get; set; }
        /// <summary>
        /// Колер каментарыя
        /// </summary>
        [XmlIgnore]
        public Color CommentColor { get; set; }
        /// <summary>
        /// Колер вылучанага аб"екту
        /// </summary>
        [XmlIgnore]
        public Color SelectedObjectColor { get; set; }
        /// <summary>
        /// Памер ячэйкi сеткi
        /// </summary>
        [XmlElement("GridCellSize")]
        public Size GridCellSize { get; set; }
        /// <summary>
        /// Паказваць лiнii сеткi
        /// </summary>
        [XmlElement("GridLines")]
        public ValmeTixShowGridLine GridLines { get; set; }

        #region XmlIgnore fields

        /// <summary>
        /// CLR serializer
        /// </summary>
        [Browsable(false)]
        [XmlElement("GridColor")]
        public string XmlGridColor
        {
            // GridColor itself is XmlIgnore, so this string property is what carries the grid
            // color into and out of the XML file.
            get { return PxXmlColorSerializerConverter.Serialize(GridColor); }
            set
            {
                // A value that cannot be parsed is dropped silently, so GridColor keeps its
                // current value, which after construction is LightGray.
                try
                {
                    GridColor = PxXmlColorSerializerConverter.Deserialize(value);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// CLR serializer
        /// </summary>
        [Browsable(false)]
        [XmlElement("BorderObjectColor")]
        public string XmlBorderObjectColor
        {
            // Same scheme as XmlGridColor, applied to BorderObjectColor.
            get { return PxXmlColorSerializerConverter.Serialize(BorderObjectColor); }
            set
            {
                // On a parse error BorderObjectColor stays at its current value, Black after
                // construction.
                try
                {
                    BorderObjectColor = PxXmlColorSerializerConverter.Deserialize(value);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// CLR serializer
        /// </summary>
        [Browsable(false)]
        [XmlElement("SelectedObjectColor")]
        public string XmlSelectedObjectColor
        {
            // Goes through the same converter as the other colors, applied to SelectedObjectColor.
            get { return PxXmlColorSerializerConverter.Serialize(SelectedObjectColor); }
            set
            {
                try
                {
                    SelectedObjectColor = PxXmlColorSerializerConverter.Deserialize(value);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// CLR serializer
        /// </summary>
        [Browsable(false)]
        [XmlElement("HeaderColor")]
        public string XmlHeaderColor
        {
            // String form of HeaderColor for XML.
            get { return PxXmlColorSerializerConverter.Serialize(HeaderColor); }
            set
            {
                try
                {
                    HeaderColor = PxXmlColorSerializerConverter.Deserialize(value);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// CLR serializer
        /// </summary>
        [Browsable(false)]
        [XmlElement("HeaderSelectedColor")]
        public string XmlHeaderSelectedColor
        {
            // String form of HeaderSelectedColor for XML.
            get { return PxXmlColorSerializerConverter.Serialize(HeaderSelectedColor); }
            set
            {
                try
                {
                    HeaderSelectedColor = PxXmlColorSerializerConverter.Deserialize(value);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// CLR serializer
        /// </summary>
        [Browsable(false)]
        [XmlElement("CommentColor")]
        public string XmlCommentColor
        {
            // String form of CommentColor for XML.
            get { return PxXmlColorSerializerConverter.Serialize(CommentColor); }
            set
            {
                try
                {
                    // A bad value leaves CommentColor at its current value, Green after
                    // construction.
                    CommentColor = PxXmlColorSerializerConverter.Deserialize(value);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// CLR serializer
        /// </summary>
        [Browsable(false)]
        [XmlElement("Font")]
        public string XmlFont
        {
            // Font is XmlIgnore, so this converter string is the only way the font reaches the XML
            // file. It goes through PxXmlFontSerializerConverter rather than the color converter.
            get { return PxXmlFontSerializerConverter.Serialize(Font); }
            set
            {
                try
                {
                    // If the string cannot be turned into a Font, the current Font stays, Courier
                    // New 10 after construction.
                    Font = PxXmlFontSerializerConverter.Deserialize(value);
                }
                catch
                {
                }
            }
        }
        #endregion

        /// <summary>
        /// Выклiк дэструктарау
        /// </summary>
        public void Dispose()
        {
            // Ачыстка ранейшых аб"ектаў
            if (_gridPen != null)
                _gridPen.Dispose();
            // The null checks let Dispose run on an object whose pens and brushes were never
            // built, such as one made by the copy constructor.
            if (_networkHeaderBrush != null)
                _networkHeaderBrush.Dispose();
            if (_networkHeaderBrush != null)
                _networkHeaderBrush.Dispose();
            if (_networkSelectedBrush != null)
                _networkSelectedBrush.Dispose();
            if (_objectPen != null)
                _objectPen.Dispose();
            if (_objectBrush != null)
                _objectBrush.Dispose();
            if (_objectSelectedBrush != null)
                _objectSelectedBrush.Dispose();
            if (_objectDebugOnBrush != null)
                _objectDebugOnBrush.Dispose();
            if (_objectDebugOutputOnBrush != null)
                _objectDebugOutputOnBrush.Dispose();
        }

        /// <summary>
        /// Абнаўленне пэндаляў i пэндзляў
        /// </summary>
        public void Update()
        {
            // The old GDI objects are released first because Update replaces every field, and it
            // runs again on each load and Save.
            Dispose();
            _gridPen = new Pen(GridColor);
            // The grid is drawn with a dotted pen in GridColor.
            _gridPen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
            _networkHeaderBrush = new SolidBrush(HeaderColor);
            _networkSelectedBrush = new SolidBrush(HeaderSelectedColor);
            // Both the object brush and the object pen take BorderObjectColor, so one setting
            // colors both the outline and the fill.
            _objectBrush = new SolidBrush(BorderObjectColor);
            _objectPen = new Pen(BorderObjectColor);
            // This brush takes SelectedObjectColor, including its alpha.
            _objectSelectedBrush = new SolidBrush(SelectedObjectColor);
            // True contacts and coils are filled in debug mode.
            _objectDebugOnBrush = new SolidBrush(Color.LimeGreen);
            _objectDebugOutputOnBrush = new SolidBrush(Color.LimeGreen);
        }
    }
}
