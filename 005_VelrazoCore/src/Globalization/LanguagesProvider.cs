/*
 * Declares a language-provider contract that exposes the available, default and current
 * LanguageDef and finds one by name, plus two LocaleEventArgs delegate types.
 */
using Velrazo.Core;

namespace Velrazo.Core.Globalization
{
    public delegate void CultureChanged(object sender, LocaleEventArgs e);
    public delegate void LanguagesUpdated(object sender, LocaleEventArgs e);
    public interface ILanguageProvider
    {
        LanguageDef[] Languages
        {
            get;
        }
        LanguageDef DefaultLanguage
        {
            get;
        }

        /// <summary>
        /// This is the only settable member of the contract.
        /// </summary>
        LanguageDef CurrentLanguage
        {
            get;
            set;
        }

        LanguageDef Find(string name);
    }
}
