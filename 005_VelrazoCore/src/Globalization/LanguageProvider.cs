/*
 * Builds the list of UI languages from the translation files that the Locale singleton loads, and
 * keeps a chosen current language in step with Locale's culture. CreateProvider fills a new
 * provider through Update and stores it as the static current provider. Update registers the
 * folder with Locale and makes a LanguageDef for each loaded culture name. It then picks the
 * current language, whose setter pushes a matching .NET culture into Locale. Languages,
 * DefaultLanguage and Find read the array that Update builds, so Update must run first.
 */
using System;
using System.Globalization;
using System.Drawing;
using System.IO;

namespace Velrazo.Core.Globalization
{
    /// <summary>
    /// Singleton object to support the UI languages
    /// </summary>
    public class LanguageProvider : ILanguageProvider
    {
        private Locale _locale = null;

        private LanguageDef[] _languages = null;

        /// <summary>
        /// Null until CreateProvider first runs; each later call replaces it.
        /// </summary>
        private static LanguageProvider _currentProvider = null;

        private LanguageDef _currLanguage = null;

        /// <summary>
        /// Default constructor
        /// </summary>
        public LanguageProvider()
        {
        }

        /// <summary>
        /// create a new Provider
        /// </summary>
        /// <param name="path"></param>
        /// <param name="defLang"></param>
        /// <returns></returns>
        public static LanguageProvider CreateProvider(String path, String defLang)
        {
            LanguageProvider p = new LanguageProvider();
            p.Update(path, defLang);
            _currentProvider = p;
            return CurrentProvider;
        }

        /// <summary>
        /// Singleton property to access current provider
        /// </summary>
        public static LanguageProvider CurrentProvider
        {
            get { return _currentProvider; }
        }

        /// <summary>
        /// updating method for languages
        /// </summary>
        /// <param name="appFolder"></param>
        /// <param name="defLang"></param>
        public void Update(String appFolder, String defLang)
        {
            _locale = Locale.Instance;
            // Appends appFolder and reloads every registered folder, so a repeated Update
            // registers the folder again.
            _locale.AddDirectory(appFolder);

            String languageFolder = _locale.LanguageFolder;

            String[] cultureNames = _locale.CulturesNames;

            // No language was declared, so one default entry named ITA is made, with its image
            // taken from ITA.png in the first folder's Languages subfolder. The early return skips
            // UpdateCurrentLanguage, so CurrentLanguage is left as it was.
            if (cultureNames.Length == 0)
            {
                _languages = new LanguageDef[1];
                _languages[0] = new LanguageDef();
                _languages[0].Name = "ITA";
                _languages[0].IsDefault = true;

                //auto search image
                String imgPath = languageFolder + System.IO.Path.DirectorySeparatorChar + _languages[0].Name + ".png";
                if (System.IO.File.Exists(imgPath))
                {
                    _languages[0].Image = Image.FromFile(imgPath);
                }
                else
                {
                    _languages[0].Image = null;
                }
                return;
            }

            _languages = new LanguageDef[cultureNames.Length];

            Int32 cnt = 0;
            foreach (String cultureName in cultureNames)
            {
                _languages[cnt] = new LanguageDef();
                _languages[cnt].Name = cultureName;
                // The default comes only from a case-insensitive match with defLang, e.g. "ita"
                // matches "ITA". The IsDefault flags in the files only set the order of
                // cultureNames.
                if (String.Compare(cultureName, defLang, true) == 0)
                {
                    _languages[cnt].IsDefault = true;
                }

                // A null image leaves the entry's Image at its initial value.
                Image img = _locale.ImageOfCulture(cultureName);
                if (img != null)
                {
                    _languages[cnt].Image = img;
                }

                cnt++;
            }

            this.UpdateCurrentLanguage();
        }

        /// <summary>
        /// usefully to force current language
        /// resemble default language
        /// </summary>
        public void UpdateCurrentLanguage()
        {
            // The fallback is the first name, which is a file-declared default if there is one,
            // because Locale.CulturesNames puts defaults first.
            if (this.DefaultLanguage != null)
            {
                this.CurrentLanguage = DefaultLanguage;
            }
            else
            {
                this.CurrentLanguage = this.Languages[0];
            }
        }

        /// <summary>
        /// Array od Languages suported
        /// </summary>
        public LanguageDef[] Languages
        {
            get { return _languages; }
        }

        /// <summary>
        /// return default language
        /// </summary>
        public LanguageDef DefaultLanguage
        {
            get
            {
                foreach (LanguageDef def in _languages)
                {
                    if (def.IsDefault)
                    {
                        return def;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// return or set cuttent language instance
        /// </summary>
        public LanguageDef CurrentLanguage
        {
            get { return _currLanguage; }
            set
            {
                _currLanguage = value;
                if (_currLanguage != null)
                {
                    // Case-sensitive compare with each culture's three-letter ISO code; the first
                    // match becomes Locale's culture and raises CultureChanged. With no match, or
                    // a null value, Locale's culture stays unchanged although the stored language
                    // changes.
                    foreach (CultureInfo info in CultureInfo.GetCultures(CultureTypes.AllCultures))
                    {
                        if (info.ThreeLetterISOLanguageName == _currLanguage.Name)
                        {
                            _locale.CurrentCulture = info;
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// find Language Definition with specified name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public LanguageDef Find(String name)
        {
            // First exact, case-sensitive match, or null.
            foreach (LanguageDef def in Languages)
            {
                if (def.Name == name)
                {
                    return def;
                }
            }
            return null;
        }
    }
}
