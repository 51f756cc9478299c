/*
 * Turns user text into an int. It accepts hex with a 0x prefix and decimal integers, and it
 * truncates decimal fractions to their integer part. Each pattern is built once, on the first call
 * with trimmed input of two or more characters, and is kept in a public static field. Text that
 * matches no pattern gives 0.
 */
using System;
using System.Text.RegularExpressions;
using System.Globalization;

namespace EldeTro.Utils
{
    public static class ValueConverter
    {
        /// <summary>
        /// Number format whose decimal separator is ".", created once by CreateNumericInfo.
        /// </summary>
        public static NumberFormatInfo _ni = null;

        public static Regex _numRegex = null;

        public static Regex _doubleRegex = null;

        public static Regex _exRegex = null;

        public static void CreateNumericInfo()
        {
            if (_ni == null)
            {
                _ni = new NumberFormatInfo();
                _ni.NumberDecimalSeparator = ".";
            }
        }

        public static void CreateExRegex()
        {
            if (_exRegex != null)
            {
                return;
            }
            _exRegex = new Regex("^0[Xx][0-9A-Fa-f]+$", RegexOptions.Compiled);
        }

        public static void CreateNumRegex()
        {
            if (_numRegex != null)
            {
                return;
            }
            _numRegex = new Regex("^-?\\d*?$", RegexOptions.Compiled);
        }

        public static void CreateDoubleRegex()
        {
            if (_doubleRegex != null)
            {
                return;
            }
            _doubleRegex = new Regex("^-?\\d*(\\.\\d+)?$", RegexOptions.Compiled);
        }

        public static int Val(String Str)
        {
            int val = 0;
            String sTemp = Str.Trim();
            // Inputs of one character skip the pattern checks. A non-digit such as "a", or an
            // empty or blank string, gives 0.
            if (sTemp.Length < 2)
            {
                int.TryParse(sTemp, out val);
                return val;
            }
            // Shorter input has already returned, so the patterns are first built only when text
            // of two or more characters arrives.
            CreateExRegex();
            CreateNumericInfo();
            CreateNumRegex();
            CreateDoubleRegex();
            //String esadecimale
            if (_exRegex.IsMatch(sTemp))
            {
                try
                {
                    // "0x1F" gives 31, and "0xFFFFFFFF" gives -1. A value too wide for 32 bits,
                    // such as "0x1FFFFFFFF", throws inside the try and becomes 0.
                    val = Convert.ToInt32(sTemp, 16);
                }
                catch
                {
                    val = 0;
                }
            }
            else if (_doubleRegex.IsMatch(sTemp))
            {
                if (sTemp.IndexOf(".") < 0)
                {
                    // Plain integers such as "-12" convert directly. A value beyond the int range
                    // raises an exception here that is not caught.
                    val = Convert.ToInt32(sTemp);
                }
                else
                {
                    String[] sub = sTemp.Split(new char[] { '.' });
                    if (sub.Length != 2)
                    {
                        val = 0;
                    }
                    else
                    {
                        // The fraction is dropped without rounding: "12.9" gives 12 and "-3.7"
                        // gives -3, while ".5" and "-.5" give 0.
                        val = (sub[0].Length == 0 || sub[0] == "-") ? 0 : Convert.ToInt32(sub[0]);
                    }
                }
            }
            else if (_numRegex.IsMatch(sTemp))
            {
                val = Convert.ToInt32(sTemp);
            }
            else
            {
                // Text that matches no pattern, such as "12a", gives 0.
                val = 0;
            }
            return val;
        }
    }
}
