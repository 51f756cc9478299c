/*
 * Checks that Locale.Instance translates a key by the current culture, using .lang files found in
 * registered folders. Locale.Instance is one shared object, so each test first saves its culture.
 * At the end it detaches its handler, restores the culture and unregisters the folder before
 * deleting it, leaving nothing behind for other tests.
 */
using System.Globalization;
using System.IO;
using Velrazo.Core.Globalization;
using Xunit;

namespace VTB2.Tests.VelrazoCore
{
    public class LocaleTests
    {
        [Fact]
        public void TranslatesKeyAfterCultureChange()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            // Languages lists the ids. Each String keeps the default text as its key, with one
            // child element per other language.
            File.WriteAllText(Path.Combine(dir, "t.lang"), "<Languages><Language Id=\"eng\" IsDefault=\"True\" /><Language Id=\"ita\" />" +
                "<Strings><String Text=\"Door open\"><ita>Porta aperta</ita></String></Strings></Languages>");
            CultureInfo old = Locale.Instance.CurrentCulture;
            string changed = null;
            CultureChanged handler = (s, e) => changed = e.CultureInfo.ThreeLetterISOLanguageName;
            Locale.Instance.CultureChanged += handler;

            // Creating the provider for the folder also registers that folder with Locale, which
            // is why the test later calls RemoveDirectory on it.
            LanguageProvider provider = LanguageProvider.CreateProvider(dir, "eng");
            Assert.Equal("eng", provider.DefaultLanguage.Name);
            Assert.Equal("Door open", Locale.Instance["Door open"]);
            // Switching the provider's language changes Locale's culture and raises CultureChanged
            // with a culture whose three-letter name is ita.
            provider.CurrentLanguage = provider.Find("ita");
            Assert.Equal("ita", changed);
            Assert.Equal("Porta aperta", Locale.Instance["Door open"]);
            // A culture whose language has no translation element gives back the key text itself.
            Locale.Instance.CurrentCulture = new CultureInfo("en-US");
            Assert.Equal("Door open", Locale.Instance["Door open"]);

            Locale.Instance.CultureChanged -= handler;
            Locale.Instance.CurrentCulture = old;
            Locale.Instance.RemoveDirectory(dir);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void CommentAmongTheLanguagesDoesNotStopTheFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            // The comment sits between Languages and its first Language child.
            File.WriteAllText(Path.Combine(dir, "t.lang"), "<Languages><!-- lingue --><Language Id=\"ita\" />" +
                "<Strings><String Text=\"Valve closed\"><ita>Valvola chiusa</ita></String></Strings></Languages>");
            CultureInfo old = Locale.Instance.CurrentCulture;
            Locale.Instance.AddDirectory(dir);
            // The three-letter ISO name of it-IT is ita, the Id used in the file.
            Locale.Instance.CurrentCulture = new CultureInfo("it-IT");
            Assert.Equal("Valvola chiusa", Locale.Instance["Valve closed"]);

            Locale.Instance.CurrentCulture = old;
            Locale.Instance.RemoveDirectory(dir);
            Directory.Delete(dir, true);
        }
    }
}
