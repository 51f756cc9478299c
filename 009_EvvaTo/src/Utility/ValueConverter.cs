using System;
using System.Globalization;

namespace EvvaTo.Utility
{
    /// <summary>
    /// Lazily built shared parsers. The Create methods only check for null and take no lock, so two
    /// threads may each build an instance.
    /// </summary>
    public static class ValueConverter
    {
        public static NumberFormatInfo _ni;

        //cerca numeri senza .
        public static System.Text.RegularExpressions.Regex _numRegex;

        //cerca numeri con . e segno
        public static System.Text.RegularExpressions.Regex _doubleRegex;

        //cerca valori hex
        public static System.Text.RegularExpressions.Regex _exRegex;

        public static void CreateNumericInfo()
        {
            if (_ni == null)
            {
                _ni = new NumberFormatInfo();
                // All other settings come from the invariant NumberFormatInfo; only the decimal
                // separator is set here.
                _ni.NumberDecimalSeparator = ".";
            }
        }

        public static void CreateExRegex()
        {
            if (_exRegex != null)
                return;

            _exRegex = new System.Text.RegularExpressions.Regex(@"^0[Xx][0-9A-Fa-f]+$",
                System.Text.RegularExpressions.RegexOptions.Compiled);
        }

        public static void CreateNumRegex()
        {
            if (_numRegex != null)
                return;

            // \d*? also matches an empty string or a lone "-".
            _numRegex = new System.Text.RegularExpressions.Regex(@"^-?\d*?$",
                System.Text.RegularExpressions.RegexOptions.Compiled);
        }

        public static void CreateDoubleRegex()
        {
            if (_doubleRegex != null)
                return;

            // Needs at least one digit after the dot: "1." fails and ".5" matches.
            _doubleRegex = new System.Text.RegularExpressions.Regex(@"^-?\d*(\.\d+)?$",
                System.Text.RegularExpressions.RegexOptions.Compiled);
        }

        /// <summary>
        /// emula la atol della libreria C
        /// </summary>
        /// <param name="Str"></param>
        /// <returns></returns>
        public static Int32 Val(string Str)
        {
            Int32 ret;
            string _str = Str.Trim();
            // A one-character string skips the patterns and is parsed directly; an empty string or
            // a single non-digit returns 0.
            if (_str.Length < 2)
            {
                Int32.TryParse(_str, out ret);
                return ret;
            }
            CreateExRegex();
            CreateNumericInfo();
            CreateNumRegex();
            CreateDoubleRegex();
            //vedo se stringa espressa in Hex
            if (_exRegex.IsMatch(_str))
            {
                //è un valore di tipo Hex 
                try
                {
                    // Hex above 0x7FFFFFFF overflows Int32 and is caught, so it gives 0.
                    ret = Convert.ToInt32(_str, 16);
                }
                catch
                {
                    ret = 0;
                }
            }
            else if (_doubleRegex.IsMatch(_str))
            {
                //è un valore di tipo double
                if (_str.IndexOf(".") < 0)
                {
                    //caso di valore intero
                    ret = Convert.ToInt32(_str);
                }
                else
                {
                    //leggo soltanto la prima parte
                    string[] vals = _str.Split('.');
                    if (vals.Length != 2)
                        ret = 0;
                    else if (vals[0].Length == 0 || vals[0] == "-")
                        ret = 0;
                    else
                        ret = Convert.ToInt32(vals[0]);
                }
            }
            else if (_numRegex.IsMatch(_str))
            {
                //è un valore di tipo normale
                ret = Convert.ToInt32(_str);
            }
            else
            {
                ret = 0;
            }
            return ret;
        }
    }
}
