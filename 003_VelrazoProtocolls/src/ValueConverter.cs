/*
 * Turns text into an int for hex, whole and decimal forms. The shared regexes and number format
 * are built on the first call that gets text of two or more characters, and are reused after that.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;


namespace Velrazo.Protocolls
{
    public static class ValueConverter
    {
        public static NumberFormatInfo NumberFormat;
        public static Regex _numRegex;
        public static Regex _doubleRegex;
        public static Regex _exRegex;
        
        public static void CreateNumericInfo() { if (NumberFormat == null) { NumberFormat = new NumberFormatInfo(); NumberFormat.NumberDecimalSeparator = "."; } }
        public static void CreateExRegex() { if (_exRegex != null) return; _exRegex = new Regex(@"^0[Xx][0-9A-Fa-f]+$", RegexOptions.Compiled); }
        public static void CreateNumRegex() { if (_numRegex != null) return; _numRegex = new Regex(@"^-?\d*?$", RegexOptions.Compiled); }
        public static void CreateDoubleRegex() { if (_doubleRegex!= null) return; _doubleRegex = new Regex(@"^-?\d*(\.\d+)?$", RegexOptions.Compiled); }

        /// <summary>
        /// Hex with a 0x prefix is checked first, so "0x1A" gives 26, and hex beyond 32 bits gives
        /// 0. Otherwise a decimal with a fraction keeps only its whole part, so "12.9" gives 12. A
        /// fraction with no whole part, such as "-.5", gives 0. A whole number outside the int
        /// range makes Convert.ToInt32 throw. Any other text gives 0.
        /// </summary>
        public static int Val(string Str)
        {
            int iRet;
            string s = Str.Trim();
            // Text shorter than two characters skips the regex checks. An empty or blank string,
            // or a single non-digit character, gives 0.
            if (s.Length < 2) { return (s.Length == 1 && s[0] >= '0' && s[0] <= '9') ? s[0] - '0' : 0; }
            CreateExRegex();
            CreateNumericInfo();
            CreateNumRegex();
            CreateDoubleRegex();
            if (_exRegex.IsMatch(s)) { try { iRet = Convert.ToInt32(s, 16); } catch { iRet = 0; } }
            else if (_doubleRegex.IsMatch(s)) { if (s.IndexOf(".") < 0) { iRet = Convert.ToInt32(s); } else { string[] o = s.Split(new char[] { '.' }); if (o.Length != 2 || o[0].Length == 0 || o[0] == "-") iRet = 0; else iRet = Convert.ToInt32(o[0]); } }
            else if (_numRegex.IsMatch(s)) iRet = Convert.ToInt32(s); else iRet = 0;

            return iRet;
        }
    }
}
