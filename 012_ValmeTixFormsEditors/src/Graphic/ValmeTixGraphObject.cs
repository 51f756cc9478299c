using ValmeTix.Data;

namespace ValmeTix.Forms.Editors.Graphic
{
    /// <summary>
    /// Oggetto grafico visualizzabile
    /// </summary>
    public class ValmeTixGraphObject
    {
        public ValmeTixGraphObject()
        {

        }

        /// <summary>
        /// Oggetto IEC supportato come contenuto da questo oggetto grafico
        /// </summary>
        public ValmeTixObject IECObject
        {
            get;
            set;
        }
    }
}
