using System.Collections.Generic;
using System.Windows.Forms;

using System.Drawing.Design;

using Velrazo.Core.Xml;

namespace ValmeTix
{
    #region enum

    /// <summary>
    /// I linguaggi previsti per l'IEC-1131
    /// </summary>
    public enum ValmeTixPOUSourceType
    {
        /// <summary>
        /// Non definito
        /// </summary>
        iecNull = 0,
        /// <summary>
        /// Instruction List
        /// </summary>
        iecIL = 1,
        /// <summary>
        /// Ladder Diagram
        /// </summary>
        iecLD = 2,
        /// <summary>
        /// Function Block Diagram
        /// </summary>
        iecFBD = 3,
        /// <summary>
        /// Structured Text
        /// </summary>
        iecST = 4,
        /// <summary>
        /// Sequental Function Chart
        /// </summary>
        iecSFC = 5,
        /// <summary>
        /// Linguaggio Custom
        /// </summary>
        iecCustom = 6
    }

    /// <summary>
    /// La classe di una variabile
    /// </summary>
    public enum ValmeTixVariableClass
    {
        /// <summary>
        /// Variabile in ingresso
        /// </summary>
        Input = 0,
        /// <summary>
        /// Variabile in uscita
        /// </summary>
        Output,
        /// <summary>
        /// Variabile InOut
        /// </summary>
        InOut,
        /// <summary>
        /// Variabile locale esterna
        /// </summary>
        External
    }

    /// <summary>
    /// La tipologia di un programma organization unit
    /// </summary>
    public enum ValmeTixPOUType
    {
        /// <summary>
        /// Un programma
        /// </summary>
        pouProgram = 0,
        /// <summary>
        /// Un blocco funzionale
        /// </summary>
        pouFunctionBlock,
        /// <summary>
        /// Una funzione
        /// </summary>
        pouFunction
    }

    /// <summary>
    /// I comandi comuni degli editor
    /// </summary>
    public enum ValmeTixEditorCommands
    {
        /// <summary>
        /// Salva
        /// </summary>
        cmdSave = 1,
        /// <summary>
        /// Taglia
        /// </summary>
        cmdCut = 2,
        /// <summary>
        /// Copia
        /// </summary>
        cmdCopy = 3,
        /// <summary>
        /// Incolla
        /// </summary>
        cmdPaste = 4,
        /// <summary>
        /// Cancella
        /// </summary>
        cmdDelete = 5,
        /// <summary>
        /// Annulla
        /// </summary>
        cmdUndo = 6,
        /// <summary>
        /// Ripristina
        /// </summary>
        cmdRedo = 7,
        /// <summary>
        /// Seleziona tutto
        /// </summary>
        cmdSelectAll = 8,
        /// <summary>
        /// Vai a
        /// </summary>
        cmdGoto = 9,
        /// <summary>
        /// Sola lettura
        /// </summary>
        cmdReadOnly = 10,
        /// <summary>
        /// Commenta la selezione
        /// </summary>
        cmdCommentSelection = 11,
        /// <summary>
        /// Modalita' di debug
        /// </summary>
        cmdDebugMode = 12,
        /// <summary>
        /// Primo comando degli editor grafici
        /// </summary>
        cmdGraphicFirst = 50,
        /// <summary>
        /// Primo comando custom
        /// </summary>
        cmdCustom = 100
    }

    #endregion

    #region class Event args

    /// <summary>
    /// Metodo delegato per gli eventi di modifica root
    /// </summary>
    public delegate void POUModified(object sender, ValmeTixDataEventArgs e);

    /// <summary>
    /// Metodo delegato per gli eventi di aggiunta 
    /// </summary>
    public delegate void POUAdded(object sender, ValmeTixDataEventArgs e);

    /// <summary>
    /// Metodo delegato per gli eventi di rimozione
    /// </summary>
    public delegate void POURemoved(object sender, ValmeTixDataEventArgs e);

    /// <summary>
    /// Metodo delegato per gli eventi di modifica settings
    /// </summary>
    public delegate void SettingsModified(object sender, ValmeTixDataEventArgs e);

    /// <summary>
    /// Metodo delegato per gli eventi di aggiunta oggetto
    /// </summary>
    public delegate void ObjectAdded(object sender, ValmeTixDataEventArgs e);

    /// <summary>
    /// Metodo delegato per gli eventi di modifica oggetto
    /// </summary>
    public delegate void ObjectModified(object sender, ValmeTixDataEventArgs e);

    /// <summary>
    /// Metodo delegato per gli eventi di rimozione oggetto
    /// </summary>
    public delegate void ObjectRemoved(object sender, ValmeTixDataEventArgs e);

    /// <summary>
    /// Metodo delegato per gli eventi di rimozione di tutti gli oggetti
    /// </summary>
    public delegate void ObjectAllRemoved(object sender, ValmeTixDataEventArgs e);

    /// <summary>
    /// Metodo delegato per gli eventi di modifica network
    /// </summary>
    public delegate void NetworkModified(object sender, ValmeTixDataEventArgs e);

    /// <summary>
    /// Metodo delegato per i comandi dell'editor
    /// </summary>
    public delegate void EditorCommand(object sender, ValmeTixEditorEventArgs e);

    /// <summary>
    /// Metodo delegato per le richieste di ricerca
    /// </summary>
    public delegate void RequestFind(object sender, ValmeTixEditorEventArgs e);

    #endregion

}
