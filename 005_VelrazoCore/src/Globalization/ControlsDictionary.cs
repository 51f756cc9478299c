using System;
using System.Collections.Generic;

namespace Velrazo.Core.Globalization
{
    /// <summary>
    /// A simple class container to fill dictionar for translation
    /// </summary>
    public class ControlStrings
    {
        private string _text = string.Empty;
        private string _toolTip = string.Empty;

        /// <summary>
        /// Costruttore pre impostazione
        /// </summary>
        public ControlStrings()
        {
        }

        /// <summary>
        /// Costruttore argomentato di container per i contenuti dei controlli
        /// </summary>
        /// <param name="text">Identificativo di chiave di conversione</param>
        public ControlStrings(string text)
        {
            // Text is used as the translation key for a control.
            _text = text;
        }

        /// <summary>
        /// Costruttore ergumentato completo
        /// </summary>
        /// <param name="text">Identificativo di chiave per la conversione</param>
        /// <param name="tooltip">Identificativo per il tooltip da presentare</param>
        public ControlStrings(string text, string tooltip)
        {
            _text = text;
            _toolTip = tooltip;
        }

        /// <summary>
        /// Proprietà per l'identificativo di chiave per la conversione
        /// </summary>
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        /// <summary>
        /// Proprietà per l'identificativo di chiave per il tooltip da presentare
        /// </summary>
        public string ToolTip
        {
            get { return _toolTip; }
            set { _toolTip = value; }
        }
    }

    /// <summary>
    /// A simple class container that have a Dictionary organized with a key of Object type
    /// because usually this kind of key use dotNet control reference
    /// </summary>
    public class ControlsDictionary : Dictionary<Object, ControlStrings>
    {
        /// <summary>
        /// default constructor
        /// </summary>
        public ControlsDictionary()
        {
        }
    }
}
