/*
 * Converts integers to hex text and back. The defaults are the "X" format and base 16.
 */
using System;

namespace EldeTro.Utils
{
    /// <summary>
    /// Classe che converte i valori interi in stringhe e viceversa
    /// //V10
    /// </summary>
    public class VTBCANOpenDataConverter
    {
        public static string DataToString(int v)
        {
            return DataToString(v, "X");
        }

        public static string DataToString(int v, string format)
        {
            return v.ToString(format);
        }

        public static int StringToData(string v)
        {
            return StringToData(v, 16);
        }

        public static int StringToData(string v, int baseData)
        {
            // Null or empty text gives 0. Other text goes to Convert.ToInt32, which throws on bad
            // digits; for example, "6041" in base 16 gives 24641.
            if (string.IsNullOrEmpty(v))
            {
                return 0;
            }
            return Convert.ToInt32(v, baseData);
        }

    }
}
