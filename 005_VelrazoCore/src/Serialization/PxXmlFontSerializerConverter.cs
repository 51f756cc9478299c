/*
 * Converts a Font to "name,size" and back, always using '.' as the decimal separator whatever the
 * current culture, e.g. "Arial,9.75". Only name and size are kept, so the rebuilt font uses the
 * Font(string, float) defaults for style and unit.
 */
using System;
using System.Drawing;
using System.Globalization;

namespace Velrazo.Core.Serialization
{
    public static class PxXmlFontSerializerConverter
    {
        public static string Serialize(Font fnt)
        {
            NumberFormatInfo en = new NumberFormatInfo();
            en.NumberDecimalSeparator = ".";

            return string.Format("{0},{1}", fnt.Name, fnt.Size.ToString(en));
        }

        public static Font Deserialize(string fnt)
        {
            NumberFormatInfo en = new NumberFormatInfo();
            en.NumberDecimalSeparator = ".";

            string[] text = fnt.Split(',');

            return new Font(text[0], (float)Convert.ToDecimal(text[1], en));            
        }
    }
}
