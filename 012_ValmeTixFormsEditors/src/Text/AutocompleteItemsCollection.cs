using System.Collections.Generic;
using FastColoredTextBoxNS;

namespace ValmeTix.Forms.Editors.Text
{
    /// <summary>
    /// Автозавершение
    /// </summary>
    public class AutocompleteItemsCollection : List<AutocompleteItem>
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        public AutocompleteItemsCollection()
        {
            
        }

    }
}
