/*
 * Loads XML translation files with the .lang extension from registered folders into a table of
 * language Id, then source text, then translated text, and answers lookups for the current
 * culture. Locale is a process-wide singleton. AddDirectory appends a folder and reloads every
 * registered folder and its Languages subfolder, merging each file into the table. The indexer
 * then translates a key, using the current culture's three-letter ISO name as the language Id and
 * falling back to the key itself. Setting CurrentCulture or calling UpdateLanguage raises
 * CultureChanged; directory changes raise LanguagesUpdated.
 */
using System;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Threading;
using System.Collections;
using Velrazo.Core.Services.Log;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;

namespace Velrazo.Core.Globalization
{
    #region TranslationsDictionary
    /// <summary>
    /// Translations of one language, keyed by source text, plus that language's default flag and
    /// image. The indexer returns null for a missing key because DictionaryBase stores entries in a
    /// Hashtable. Add throws on a duplicate key, while the indexer setter overwrites.
    /// </summary>
    internal class TranslationsDictionary : DictionaryBase
    {
        #region Public Properties
        public string this[string key]
        {
            get { return (string)Dictionary[key]; }
            set { Dictionary[key] = value; }
        }
        public bool IsDefault
        {
            get { return isDefault; }
            set { isDefault = value; }
        }
        public ICollection Keys
        {
            get { return (Dictionary.Keys); }
        }
        public ICollection Values
        {
            get { return (Dictionary.Values); }
        }
        #endregion

        #region Public Methods
        public void Add(string key, string value)
        {
            Dictionary.Add(key, value);
        }
        public bool Contains(string key)
        {
            return Dictionary.Contains(key);
        }
        public void Remove(string key)
        {
            Dictionary.Remove(key);
        }
        #endregion

        #region Private Members
        private Image image = null;
        private bool isDefault = false;
        #endregion

        #region Public Properties
        public Image Image
        {
            get { return image; }
            set { image = value; }
        }
        #endregion
    }
    #endregion

    #region LanguagesDictionary
    /// <summary>
    /// Maps a file's Id attribute to its TranslationsDictionary. The indexer yields null for an
    /// unknown Id, which ImageOfCulture relies on.
    /// </summary>
    internal class LanguagesDictionary : DictionaryBase
    {
        #region Public Properties
        public TranslationsDictionary this[string key]
        {
            get { return (TranslationsDictionary)Dictionary[key]; }
            set { Dictionary[key] = value; }
        }
        public ICollection Keys
        {
            get { return (Dictionary.Keys); }
        }
        public ICollection Values
        {
            get { return (Dictionary.Values); }
        }
        #endregion

        #region Public Methods
        public void Add(string key, TranslationsDictionary value)
        {
            Dictionary.Add(key, value);
        }
        public bool Contains(string key)
        {
            return Dictionary.Contains(key);
        }
        public void Remove(string key)
        {
            Dictionary.Remove(key);
        }
        #endregion
    }
    #endregion

    #region Locale
    /// <summary>
    /// L'oggetto Locale è dotato di notifiche che informano sulle modalità di caricamento delle lingue 
    /// il cambiamento da parte dell'utente della lingua predefinita in fase di esecuzione.
    /// </summary>
    public sealed class Locale
    {
        #region Constructor, Initialization and Destructor
        ///<summary>
        /// Inizializzazione interna del componente lungo struttura
        ///</summary>
        private Locale()
        {
            // Works on a clone, so later changes to the thread's culture object do not alter the
            // Locale's culture.
            currntCultureInfo = (CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
        }
        #endregion

        #region Singleton Schema
        public static Locale Instance
        {
            get
            {
                return instance;
            }
        }
        /// <summary>
        /// Created once at type initialisation; every caller of Instance shares the same tables and
        /// folder list.
        /// </summary>
        static Locale instance = new Locale();
        #endregion

        #region Fields
        // Fields associata alle proprietà del componente

        private LanguagesDictionary languagesDictionary = new LanguagesDictionary();
        private CultureInfo currntCultureInfo = null;
        /// <summary>
        /// Folders kept in the order they were added, duplicates included; the first one also
        /// defines LanguageFolder.
        /// </summary>
        private ArrayList arrDirs = new ArrayList();
        /// <summary>
        /// Serves both as the subfolder name scanned under each folder and as the XML element name
        /// that holds language declarations.
        /// </summary>
        private const string _langDir = "Languages";
        private const string _langFileExt = ".lang";

        #endregion

        #region Private Methods

        /// <summary>
        /// Loads every file with a .lang extension, in any letter case, from each folder and then
        /// from its Languages subfolder. Each call reloads all folders, so known languages are kept
        /// and later translations overwrite earlier ones. The first file that fails stops the scan
        /// with false, and the remaining files go unread.
        /// </summary>
        private bool LoadTranslationFiles()
        {
            foreach (Object dir in arrDirs)
            {
                String cDir = (String)dir;
                // Appends a separator if missing, e.g. "/opt/app" becomes "/opt/app/", and the
                // subfolder then becomes "/opt/app/Languages".
                if (cDir.LastIndexOf(Path.DirectorySeparatorChar) < (cDir.Length - 1))
                {
                    cDir += Path.DirectorySeparatorChar;
                }
                if (Directory.Exists(cDir))
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(cDir);
                    foreach (FileInfo fileInfo in dirInfo.GetFiles())
                    {
                        if (fileInfo.Extension.ToLower(CultureInfo.InvariantCulture) == _langFileExt)
                        {
                            if (!LoadTranslationFile(fileInfo.FullName))
                            {
                                return false;
                            }
                        }
                    }
                }
                // check if application folder has sub directory named 'Languages'
                cDir += _langDir;
                if (Directory.Exists(cDir))
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(cDir);
                    foreach (FileInfo fileInfo in dirInfo.GetFiles())
                    {
                        if (fileInfo.Extension.ToLower(CultureInfo.InvariantCulture) == _langFileExt)
                        {
                            if (!LoadTranslationFile(fileInfo.FullName))
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Takes language declarations from the first Languages element and translations from the
        /// first Strings element. Returns false if there is no Languages element or if any
        /// exception is logged; changes already made to the tables stay.
        /// </summary>
        private bool LoadTranslationFile(string fileName)
        {
            bool OK = true;

            try
            {
                XmlDocument xDoc = new XmlDocument();
                // Without a resolver, external DTDs and entities named in the file are not
                // fetched.
                xDoc.XmlResolver = null;
                xDoc.Load(fileName);

                XmlNodeList xNodeList = xDoc.GetElementsByTagName(_langDir);

                if (xNodeList.Count <= 0)
                {
                    return false;
                }
                foreach (XmlNode node in xNodeList[0].ChildNodes)
                {
                    if (node.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }
                    XmlAttribute attId = node.Attributes["Id"];
                    if ((attId != null) && (!string.IsNullOrEmpty(attId.Value)))
                    {
                        // A language is created only when its Id is first seen, so an IsDefault on
                        // a later declaration of that Id is ignored.
                        if (!languagesDictionary.Contains(attId.Value))
                        {
                            languagesDictionary[attId.Value] = new TranslationsDictionary();

                            XmlAttribute attIsDefault = node.Attributes["IsDefault"];
                            if ((attIsDefault != null) && (!string.IsNullOrEmpty(attIsDefault.Value)))
                            {
                                bool bValue = false;
                                try
                                {
                                    // Accepts "true" or "false" in any letter case; any other text
                                    // is logged and the flag stays false.
                                    bValue = Convert.ToBoolean(attIsDefault.Value);
                                }
                                catch (Exception e)
                                {
                                    PxLogService.Error(e.Message, e);
                                }

                                languagesDictionary[attId.Value].IsDefault = bValue;
                            }
                        }

                        XmlAttribute attImage = node.Attributes["Image"];
                        if (attImage != null)
                        {
                            string imgFile = attImage.Value;
                            // The image path is relative to the .lang file's folder, and a missing
                            // image file is skipped. Unlike IsDefault, the image also replaces the
                            // one of a language declared by an earlier file.
                            string imgPath = Path.GetDirectoryName(fileName) + Path.DirectorySeparatorChar + imgFile;
                            if (File.Exists(imgPath))
                            {
                                Image img = Image.FromFile(imgPath);

                                TranslationsDictionary translationDictionary = languagesDictionary[attId.Value];
                                if (translationDictionary != null)
                                {
                                    translationDictionary.Image = img;
                                }
                            }
                        }
                    }
                }
                xNodeList = xDoc.GetElementsByTagName("Strings");
                if ((xNodeList != null) && xNodeList.Count > 0)
                {
                    foreach (XmlNode node in xNodeList[0].ChildNodes)
                    {
                        if ((node != null) && (node.NodeType == XmlNodeType.Element))
                        {
                            XmlAttribute attText = node.Attributes["Text"];
                            if ((attText != null) && (!string.IsNullOrEmpty(attText.Value)))
                            {
                                string srcText = attText.Value;

                                // Literal backslash-n pairs in keys and translations become real
                                // newlines, so callers must look such keys up with a newline
                                // character.
                                srcText = srcText.Replace(@"\n", "\n");

                                foreach (XmlNode textNode in node.ChildNodes)
                                {
                                    // The child element's name is the language Id. For example, a
                                    // child named ita with text Salva under Text="Save" stores
                                    // Salva for "Save" in ita. Empty translations, and those for
                                    // languages not yet declared, are dropped.
                                    String language = textNode.Name;
                                    String translation = textNode.InnerText;

                                    if (!string.IsNullOrEmpty(translation))
                                    {
                                        translation = translation.Replace(@"\n", "\n");

                                        if (languagesDictionary.Contains(language))
                                        {
                                            languagesDictionary[language][srcText] = translation;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                PxLogService.Error(e.Message, e);
                OK = false;
            }
            return OK;
        }

        #endregion

        #region Public Properties
        [Browsable(false)]
        public string CurrentCultureName
        {
            // This three-letter ISO 639-2 name is the language Id the indexer looks up, so Ids in
            // the files need this form.
            get { return currntCultureInfo.ThreeLetterISOLanguageName; }
        }

        /// <summary>
        /// Null or empty keys give the empty string. An unknown language, or a translation that is
        /// missing, empty or "?", gives the key itself: with culture ita, "Save" yields "Salva" if
        /// stored, otherwise "Save".
        /// </summary>
        public string this[string key]
        {
            get
            {
                if (string.IsNullOrEmpty(key))
                {
                    return string.Empty;
                }

                string sCulture = CurrentCultureName;

                if (!languagesDictionary.Contains(sCulture))
                {
                    return key;
                }

                TranslationsDictionary translationsDictionary = languagesDictionary[sCulture];
                if (translationsDictionary == null)
                {
                    return key;
                }

                string text = translationsDictionary[key];

                if ((text == null) || (string.IsNullOrEmpty(text)) || (text == "?"))
                {
                    return key;
                }

                return text;
            }
        }

        public CultureInfo CurrentCulture
        {
            get { return currntCultureInfo; }
            set
            {
                // Keeps a clone; a null value throws before any event is raised. If a
                // CultureChanged handler throws, the error is logged and rethrown with the new
                // culture already set.
                currntCultureInfo = (CultureInfo)value.Clone();
                try
                {
                    LocaleEventArgs args = new LocaleEventArgs();
                    args.CultureInfo = currntCultureInfo;
                    RaiseCultureChanged(args);
                }
                catch (Exception e)
                {
                    PxLogService.Error(e.Message, e);
                    throw;
                }
            }
        }

        [Browsable(false)]
        public string[] CulturesNames
        {
            // Each default is inserted at index 0, so with several defaults the one enumerated
            // last comes first. Hashtable key order is unspecified, so the other names have no
            // fixed order.
            get
            {
                List<string> list = new List<string>();
                foreach (string key in languagesDictionary.Keys)
                {
                    if (languagesDictionary[key].IsDefault)
                    {
                        if (list.Count == 0)
                        {
                            list.Add(key);
                        }
                        else
                        {
                            list.Insert(0, key);
                        }
                    }
                    else
                    {
                        list.Add(key);
                    }
                }
                return list.ToArray();
            }
        }

        [Browsable(false)]
        public string LanguageFolder
        {
            get
            {
                // Based on the first registered folder, whether or not its Languages subfolder
                // exists.
                if (arrDirs.Count <= 0)
                {
                    return string.Empty;
                }

                string cDir = arrDirs[0] as string;
                if (string.IsNullOrEmpty(cDir))
                {
                    return string.Empty;
                }

                if (cDir.LastIndexOf(Path.DirectorySeparatorChar) < (cDir.Length - 1))
                {
                    cDir += Path.DirectorySeparatorChar;
                }
                cDir += _langDir;

                return cDir;
            }
        }
        #endregion

        #region Events
        public event CultureChanged CultureChanged;
        /// <summary>
        /// Public, so outside code can notify listeners; LanguagesUpdated can only be raised from
        /// within Locale.
        /// </summary>
        public void RaiseCultureChanged(LocaleEventArgs e)
        {
            if (CultureChanged != null) { CultureChanged(this, e); }
        }
        public event LanguagesUpdated LanguagesUpdated;
        void RaiseLanguagesUpdated(LocaleEventArgs e)
        {
            if (LanguagesUpdated != null) { LanguagesUpdated(this, e); }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// A function to raise CultureChanged event. It can be used to update
        /// current language used.
        /// </summary>
        public void UpdateLanguage()
        {
            // Re-raises CultureChanged with the current culture unchanged, so listeners refresh
            // their texts.
            LocaleEventArgs args = new LocaleEventArgs();
            args.CultureInfo = currntCultureInfo;
            this.RaiseCultureChanged(args);
        }

        /// <summary>
        /// Return an image corresponding to
        /// given culture or a null object
        /// </summary>
        public Image ImageOfCulture(string cultureName)
        {
            // Unknown names give null because the indexer returns null for a missing key.
            TranslationsDictionary td = languagesDictionary[cultureName];
            if (td == null)
            {
                return null;
            }
            return td.Image;
        }

        /// <summary>
        /// Function to add a new directory to lookup for
        /// translation files.
        /// </summary>
        /// <param name="directory">The directory to lookup for translation files</param>
        /// <returns>True on success, false otherwise</returns>
        public bool AddDirectory(string directory)
        {
            // Adds the folder even if it is already present and reloads every folder. Load
            // failures go unreported, and LanguagesUpdated carries a null CultureInfo.
            arrDirs.Add(directory);
            LoadTranslationFiles();
            this.RaiseLanguagesUpdated(new LocaleEventArgs());
            return true;
        }

        /// <summary>
        /// Function to remove from lookup have been added with AddDirectory functions.
        /// </summary>
        /// <param name="directory">The directory path to remove</param>
        /// <returns>True if directory was removed, False otherwise</returns>
        public bool RemoveDirectory(string directory)
        {
            // Removes only the first exact match. Returning right after Remove stops the foreach
            // from continuing over the modified ArrayList, which would throw. Translations already
            // loaded stay in the tables.
            foreach (string s in arrDirs)
            {
                if (s == directory)
                {
                    arrDirs.Remove(s);
                    this.RaiseLanguagesUpdated(new LocaleEventArgs());
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Function to remove all directories added.
        /// </summary>
        /// <returns>True on success</returns>
        public bool RemoveAllDirectories()
        {
            // Loaded translations remain; LanguageFolder becomes empty.
            arrDirs.Clear();
            this.RaiseLanguagesUpdated(new LocaleEventArgs());
            return true;
        }

        #endregion
    }
    #endregion

    #region LocaleEventArgs

    /// <summary>
    /// Argomenti dell'evento CultureChanged
    /// </summary>
    public class LocaleEventArgs : EventArgs
    {
        /// <summary>
        /// The new culture for CultureChanged; left null in the arguments sent with
        /// LanguagesUpdated.
        /// </summary>
        private CultureInfo cultureInfo = null;
        public CultureInfo CultureInfo
        {
            get { return cultureInfo; }
            set { cultureInfo = value; }
        }
    }
    #endregion
}
