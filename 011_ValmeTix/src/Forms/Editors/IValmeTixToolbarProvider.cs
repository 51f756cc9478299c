using System.Windows.Forms;

using ValmeTix.Editors;

namespace ValmeTix.Forms.Editors
{
    /// <summary>
    /// Rappresenta l'interfaccia per il toolbar provider
    /// </summary>
    public interface IValmeTixToolbarProvider
    {
        /// <summary>
        /// Definisce l'evento di attivazione di un documento
        /// </summary>
        event DocumentActivated DocumentActivated;
    }
}
