using System;
using System.Globalization;
using System.Windows.Forms;
using Velrazo.Core.Globalization;

namespace Velrazo.Globalization
{
    /// <summary>
    /// Drop-down list of the languages Locale knows (three-letter names such as "ita"); picking
    /// one makes it Locale's current culture. LocaleMng leaves its texts untranslated.
    /// </summary>
    public class ComboLanguageSelector : ComboBox
    {
        public ComboLanguageSelector()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            Items.AddRange(Locale.Instance.CulturesNames);
            SelectedItem = Locale.Instance.CurrentCultureName;
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            string name = SelectedItem as string;
            if (name == null || name == Locale.Instance.CurrentCultureName)
                return;
            foreach (CultureInfo ci in CultureInfo.GetCultures(CultureTypes.NeutralCultures))
            {
                if (ci.ThreeLetterISOLanguageName == name)
                {
                    Locale.Instance.CurrentCulture = ci;
                    return;
                }
            }
        }
    }
}
