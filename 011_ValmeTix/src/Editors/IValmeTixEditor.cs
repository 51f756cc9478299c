using System.Windows.Forms ;

using ValmeTix.Data;

namespace ValmeTix.Editors
{
    /// <summary>
    /// Interfaccia dell'editor
    /// </summary>
    public interface IValmeTixEditor
    {
        /// <summary>
        /// Restituisce l'oggetto
        /// </summary>
        ValmeTixPOU Pou { get; }

        /// <summary>
        /// Restituisce o imposta il Provider
        /// </summary>
        IValmeTixDataProvider Provider { get; set; }

        /// <summary>
        /// Restituisce o imposta il debugger
        /// </summary>
        VTB2.Debugger.IVTBDebugger Debugger { get; set; }

        /// <summary>
        /// Restituisce il controllo dell'editor
        /// </summary>
        object EditorControl { get; }

        /// <summary>
        /// Restituisce o imposta un valore che indica se l'editor 
        /// e in sola lettura
        /// </summary>
        bool ReadOnly { get; set; }

        /// <summary>
        /// Restituisce o imposta un valore che indica se l'editor 
        /// e in modalita' di debugging
        /// </summary>
        bool DebugMode { get; set; }

        /// <summary>
        /// Setta la funzione
        /// </summary>
        bool SetPOU(ValmeTixPOU p);

        /// <summary>
        /// Gestisce la realizzazione di un comando
        /// </summary>
        bool MenageCommand(int cmd, object[] pars);
    }
}
