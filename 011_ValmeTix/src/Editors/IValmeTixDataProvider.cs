using ValmeTix.Data;

namespace ValmeTix.Editors
{
    /// <summary>
    /// Interfaccia con gestione eventi di modifica, aggiunta e rimozione
    /// </summary>
    public interface IValmeTixDataProvider
    {
        /// <summary>
        /// Provider methods pass variables and created objects as untyped object values.
        /// </summary>
        object SelectVariable();
        string GetVariableName(object obj);
        object CreateObject(int typ);
        object GetVariableValue(object obj);
    }

}
