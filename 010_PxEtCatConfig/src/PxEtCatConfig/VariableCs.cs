namespace PxEtCatConfig
{
    /// <summary>
    /// Classe di controllo variabili
    /// </summary>
    public class VariableCs
    {
        /// <summary>
        /// All four values are text. IOcs reads BitSize and BitOffs with int.Parse, so those two
        /// must hold whole decimal bit counts.
        /// </summary>
        private string m_Name;
        private string m_DataType;
        private string m_BitSize;
        private string m_BitOffs;

        /// <summary>
        /// Nome
        /// </summary>
        public string Name
        {
            get {return m_Name;}
            set {m_Name = value;}
        }
        /// <summary>
        /// Tipo di variabile BYTE, WORD, DINT ecc...
        /// </summary>
        public string DataType
        {
            get {return m_DataType;}
            set {m_DataType = value;}
        }
        /// <summary>
        /// Dimensione in bit di una variabile
        /// </summary>
        public string BitSize
        {
            get {return m_BitSize;}
            set {m_BitSize = value;}
        }
        /// <summary>
        /// Offset in bit di una variabile
        /// </summary>
        public string BitOffs
        {
            get {return m_BitOffs;}
            set {m_BitOffs = value;}
        }
    }
}
