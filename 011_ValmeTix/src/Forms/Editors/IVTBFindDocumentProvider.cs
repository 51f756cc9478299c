using System.Windows.Forms;

namespace ValmeTix.Forms.Editors
{
    /// <summary>
    /// Implementa un'interfaccia per la ricerca di un testo
    /// all'interno di un documento
    /// </summary>
    public interface IVTBFindDocumentProvider
    {
        /// <summary>
        /// Cerca la prossima occorrenza di un testo 
        /// </summary>
        bool FindNext(string pattern, bool matchCase, bool regex, bool wholeWord);

        /// <summary>
        /// Attiva il documento corrente
        /// </summary>
        void Activate();
    }
}
