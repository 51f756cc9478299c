using System.Windows.Forms;

namespace ValmeTix.Forms.Editors.Text
{
    /// <summary>
    /// Implementa l'interfaccia per gestire l'autocompletamento
    /// </summary>
    public interface IAutocompleteProvider
    {
        /// <summary>
        /// Indica se il sotto-menù è attivo
        /// </summary>
        bool MenuEnabled { get; set; }
        /// <summary>
        /// Restitusce la stringa di autocompletamento per la funzione
        /// </summary>
        string GetAutocompleteFunction(string text);
        /// <summary>
        /// Restituisce la lista degli item per l'autocompletamento
        /// </summary>
        AutocompleteItemsCollection GetAutocompleteItems(string text);
        /// <summary>
        /// Restituisce.imposta la sorgente immagini
        /// </summary>
        System.Windows.Forms.ImageList CodeCompletionImageList { get; }
    }
}
