using System.Windows.Forms;

using FastColoredTextBoxNS;

namespace ValmeTix.Forms.Editors.Text
{
    public interface IAutocompleteProvider
    {
        /// <summary>
        /// Restituisce o setta un valore che indica se il menu_autompletamento e visibile
        /// </summary>
        bool MenuEnabled { get; set; }

        /// <summary>
        /// Restituisce il dato da associare all'intellisenso
        /// </summary>
        string GetAutocompleteFunction(string text);

        /// <summary>
        /// Returns the completion entries for the given text. CodeCompletionImageList holds the
        /// icons shown beside them.
        /// </summary>
        AutocompleteItemsCollection  GetAutocompleteItems(string text);

        ImageList CodeCompletionImageList { get; }
    }
}
