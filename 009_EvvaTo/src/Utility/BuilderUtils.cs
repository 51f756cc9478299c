/*
 * Static helpers that reproduce C runtime string, number and output routines on .NET strings and
 * streams, plus a fixed size calculation. Several C-style helpers take the destination by ref and
 * also return it, so callers can use either the ref value or the return value, as in C. The number
 * helpers rely on the shared objects in ValueConverter and call its Create methods first, because
 * those fields stay null until created. Several helpers report bad input as ApplicationException,
 * while StrNcmp and InStr catch exceptions and return false or -1.
 */
using System;
using System.Collections.Generic;

namespace EvvaTo.Utility
{
    public static class BuilderUtils
    {

        // ritorna lo spia indirizzi dell'offset seguente
        public static UInt32 CalcolaDimHeader(UInt32 startAddr, Int32 numPages)
        {
            // The result is startAddr + 86 + 21*(numPages - 2) when numPages is 3 or more, and
            // startAddr + 86 otherwise. That is three fixed 21-byte steps, one more 21-byte step
            // per page from the third on, then 9+5+5+3+1 = 23 trailing bytes. Example: startAddr
            // 4096 and numPages 5 run the loop for i = 3, 4 and 5, giving 4096 + 63 + 63 + 23 =
            // 4245.
            UInt32 spia = startAddr;
            Int16 i = 0;
            // unchecked makes the UInt32 sum wrap modulo 2^32 instead of throwing when startAddr
            // is near UInt32.MaxValue, even if the project enables checked arithmetic.
            unchecked { spia += 21; }
            unchecked { spia += 21; }
            unchecked { spia += 21; }

            //ciclo su array delle pagine 
            for (i = 3; i < 1 + numPages; i++)
            {
                // Runs numPages - 2 times. Page counts below 3 add nothing here, so the three
                // fixed steps above are the minimum for any page count.
                unchecked { spia += 21; }
            }


            unchecked { spia += 9; }
            unchecked { spia += 5; }
            unchecked { spia += 5; }
            unchecked { spia += 3; }
            unchecked { spia++; }

            return spia;
        }

        /// <summary>
        /// Emula l'impostazione di un caratterer come nel C: il valore che non esiste viene acceduto con 0
        /// </summary>
        /// <param name="str">stringa di sistema</param>
        /// <param name="idx">indice alla stringa</param>
        /// <param name="ch">carattere da impostare</param>
        public static void SetChar(ref string str, int idx, char ch)
        {
            if (str == null)
                throw new ApplicationException("Object string not valid");

            if (idx < 0)
                throw new ApplicationException("Index out of range in string object");

            char[] chars = null;
            // Unlike C, writing past the end grows the string. Example: str "AB", idx 4 and ch 'X'
            // give "AB\0\0X", with length 5.
            if (str.Length <= idx)
            {
                /* caso del superamento della lunghezza:
                 * vado a ricreare una nuova stringa di caratteri avente le dimensioni
                 * adatte a contenere l'indice
                 * */
                chars = new char[idx + 1];
                // The new array is zero-initialised, so every position between the old end and idx
                // stays '\0'.
                str.CopyTo(0, chars, 0, str.Length);
                chars[idx] = ch;
            }
            else
            {
                // Within range a copy is changed, since .NET strings are immutable; the caller
                // sees the result only through the ref parameter.
                chars = str.ToCharArray();
                chars[idx] = ch;
            }

            // converto ad un nuova stringa per il ritorno
            str = new string(chars);
        }

        /// <summary>
        /// Esegue una normalizzazione di un percorso passato, in modo da avere
        /// un percorso normale
        /// </summary>
        /// <param name="pth"></param>
        /// <returns></returns>
        public static string NormalizzaPath(string pth)
        {
            // Only a trailing backslash counts as already terminated, so a path ending in '/'
            // still gets Path.DirectorySeparatorChar appended. An empty string passes unchanged
            // because LastIndexOf returns -1, which equals Length - 1. A null path throws
            // NullReferenceException.
            if (pth.LastIndexOf('\\') == pth.Length - 1)
                return pth;

            return pth + System.IO.Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Extension method: ret is set to str first, so it holds the input unchanged whenever
        /// false is returned.
        /// </summary>
        public static bool ContrHex(this string str, ref string ret)
        {
            ret = str;
            if ((str.Length < 2))
                return false;

            // The test is case-sensitive, so "0x1F" returns false and ret stays "0x1F". Non-hex
            // digits after the prefix make Convert.ToInt64 throw FormatException, which is not
            // caught here.
            if ((str[0] == '0') && (str[1] == 'X'))
            {
                // Convert.ToInt64 with base 16 accepts the "0X" prefix, so "0X1F" gives ret "31".
                // Values up to 16 hex digits are parsed into the 64-bit val.
                Int64 val = Convert.ToInt64(str, 16);
                ret = val.ToString();
                return true;
            }
            else
                return false;
        }
        
        #region Portings from C Functions process string

        public static bool IsNumeric(string str)
        {
            // Null or empty gives false. Only one leading sign is removed, so "--5" reaches the
            // patterns as "-5" and passes, and a lone "+" leaves an empty string that the double
            // pattern accepts. ".5" is true, while "3." and "1e5" are false.
            if (string.IsNullOrEmpty(str))
                return false;

            ValueConverter.CreateNumericInfo();
            // prendo la stringa
            string test = str;
            /* verifico il carattere iniziale, il formato numerico puo' avere il simbole + o -
             * come iniziale, in questo caso e' valida anche solo la stringa composta da quel carattere, 
             * che viene quindi tolto
             * */


            if ((str.IndexOf("+") == 0) || (str.IndexOf("-") == 0))
                test = test.Substring(1);

            // The regex fields are null until these calls build them, so the calls must come
            // before the IsMatch checks below. Each call returns at once when its field already
            // exists.
            ValueConverter.CreateExRegex();
            ValueConverter.CreateNumRegex();
            ValueConverter.CreateDoubleRegex();
            //prima verifico se stringa strutturata come Double
            if (ValueConverter._doubleRegex.IsMatch(test))
                return true;

            //poi verifico se e' un intero e ritorno il risultato
            if (ValueConverter._numRegex.IsMatch(test))
                return true;

            return false;
        }


        /// <summary>
        /// Unlike C there is no padding or terminator: dest becomes exactly the first min(count,
        /// src.Length) characters. Example: src "HELLO" gives "HEL" for count 3 and "HELLO" for
        /// count 10. A negative count makes Substring throw ArgumentOutOfRangeException.
        /// </summary>
        public static string strncpy(ref string dest, string src, int count)
        {
            if (count > src.Length)
                count = src.Length;

            dest = src.Substring(0, count);
            return dest;
        }

        /// <summary>
        /// Compares at most num leading characters with String.Compare's culture-sensitive rules;
        /// only the sign of the result is meaningful, not its size. Any exception is rethrown as
        /// ApplicationException whose message lists the inputs, without the original as inner
        /// exception.
        /// </summary>
        public static Int32 strncmp(string str1, string str2, int num)
        {
            int ret = 0;

            try
            {
                ret = String.Compare(str1, 0, str2, 0, num);
            }
            catch (Exception ex)
            {
                string str = ex.Message;
                str += "\nStr1:" + str1 + "\nStr2:" + str2 + "\nNum:" + num.ToString() + "\n";
                throw new ApplicationException(str);
            }

            return ret;
        }

        /// <summary>
        /// Esegue il confronto di una stringa dalla posizione Start per una lunghezza pari a Comp
        /// </summary>
        /// <param name="Str"></param>
        /// <param name="Comp"></param>
        /// <param name="Start"></param>
        /// <returns></returns>
        public static bool StrNcmp(string Str, string Comp, int Start)
        {
            // True only when Comp occurs in Str exactly at Start, compared ordinally with ==.
            // ("ABCDEF", "CD", 2) is true and ("ABCDEF", "CD", 3) is false. A negative Start or a
            // null argument throws inside the try and comes back as false.
            try
            {
                if (Str.Length < Comp.Length)
                    return false;

                if ((Start + Comp.Length) > Str.Length)
                    return false;

                if (Str.Substring(Start, Comp.Length) == Comp)
                    return true;

                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// StartIdx is a 0-based search start, raised to 0 when negative, while the result is
        /// 1-based. InStr(0, "HELLO", "L") finds index 2 and returns 3. Not found gives -1, not 0.
        /// A StartIdx past src.Length or a null argument throws inside the try and also gives -1.
        /// </summary>
        public static Int32 InStr(int StartIdx, string src, string find)
        {
            if (StartIdx < 0)
                StartIdx = 0;

            int ret;
            try
            {
                ret = src.IndexOf(find, StartIdx);
                //ho ricercato con indice base 0, il risultato deve cmq darlo con index base 1
                if (ret == -1)
                    ret = -1;
                else
                    ret++;
            }
            catch
            {
                ret = -1;
            }

            return ret;
        }

        /// <summary>
        /// Parses with _ni, whose decimal separator is '.', so "3.5" reads as 3.5 in any current
        /// culture. Unlike C, trailing text throws FormatException instead of being ignored, and a
        /// null string gives 0.
        /// </summary>
        public static double atof(string str)
        {
            ValueConverter.CreateNumericInfo();
            return Convert.ToDouble(str, ValueConverter._ni);
        }

        /// <summary>
        /// Same call as atoi: "12abc" or "3.5" throw FormatException, and values outside Int32
        /// throw OverflowException.
        /// </summary>
        public static Int32 atol(string str)
        {
            ValueConverter.CreateNumericInfo();
            return Convert.ToInt32(str, ValueConverter._ni);
        }

        public static Int32 atoi(string str)
        {
            ValueConverter.CreateNumericInfo();
            return Convert.ToInt32(str, ValueConverter._ni);
        }


        /// <summary>
        /// Convert.ToString accepts only bases 2, 8, 10 and 16 and throws ArgumentException for any
        /// other. Negative values in base 2, 8 or 16 come out as 32-bit two's complement in
        /// lowercase, so -1 in base 16 gives "ffffffff".
        /// </summary>
        public static string ltoa(Int32 ret, ref string str, Int32 baseConv)
        {
            str = Convert.ToString(ret, baseConv);
            return str;
        }

        /// <summary>
        /// This overload writes format literally, so braces are not processed. The overloads below
        /// use composite formatting, where "{{" yields "{" and a placeholder past the supplied
        /// arguments throws FormatException.
        /// </summary>
        public static void fprintf(System.IO.StreamWriter s, string format)
        {
            if (s == null)
                throw new ApplicationException("Stream non valido");

            s.Write(format);
        }

        public static void fprintf(System.IO.StreamWriter s, string format, Object obj1)
        {
            if (s == null)
                throw new ApplicationException("Stream non valido");

            s.Write(format, obj1);
        }

        public static void fprintf(System.IO.StreamWriter s, string format, Object obj1, Object obj2)
        {
            if (s == null)
                throw new ApplicationException("Stream non valido");

            string txt = string.Format(format, obj1, obj2);
            s.Write(txt);
        }

        public static void fprintf(System.IO.StreamWriter s, string format, Object obj1, Object obj2, Object obj3)
        {
            if (s == null)
                throw new ApplicationException("Stream non valido");

            s.Write(format, obj1, obj2, obj3);
        }

        public static void fprintf(System.IO.StreamWriter s, string format, Object obj1, Object obj2, Object obj3, Object obj4)
        {
            if (s == null)
                throw new ApplicationException("Stream non valido");

            s.Write(format, obj1, obj2, obj3, obj4);
        }

        public static void fprintf(System.IO.StreamWriter s, string format, Object obj1, Object obj2, Object obj3, Object obj4, Object obj5)
        {
            if (s == null)
                throw new ApplicationException("Stream non valido");

            s.Write(format, obj1, obj2, obj3, obj4, obj5);
        }

        public static void fprintf(System.IO.StreamWriter s, string format, Object obj1, Object obj2, Object obj3, Object obj4, Object obj5, Object obj6)
        {
            if (s == null)
                throw new ApplicationException("Stream non valido");

            s.Write(format, obj1, obj2, obj3, obj4, obj5, obj6);
        }

        public static void fprintf(System.IO.StreamWriter s, string format, Object obj1, Object obj2, Object obj3, Object obj4, Object obj5, Object obj6, Object obj7)
        {
            if (s == null)
                throw new ApplicationException("Stream non valido");

            s.Write(format, obj1, obj2, obj3, obj4, obj5, obj6, obj7);
        }

        public static void fprintf(System.IO.StreamWriter s, string format, Object obj1, Object obj2, Object obj3, Object obj4, Object obj5, Object obj6, Object obj7, Object obj8)
        {
            if (s == null)
                throw new ApplicationException("Stream non valido");

            s.Write(format, obj1, obj2, obj3, obj4, obj5, obj6, obj7, obj8);
        }

        public static void fprintf(System.IO.StreamWriter s, string format, Object obj1, Object obj2, Object obj3, Object obj4, Object obj5, Object obj6, Object obj7, Object obj8, Object obj9)
        {
            if (s == null)
                throw new ApplicationException("Stream non valido");

            s.Write(format, obj1, obj2, obj3, obj4, obj5, obj6, obj7, obj8, obj9);
        }

        public static void fprintf(System.IO.StreamWriter s, string format, Object obj1, Object obj2, Object obj3, Object obj4, Object obj5, Object obj6, Object obj7, Object obj8, Object obj9, Object obj10)
        {
            if (s == null)
                throw new ApplicationException("Stream non valido");

            s.Write(format, obj1, obj2, obj3, obj4, obj5, obj6, obj7, obj8, obj9, obj10);
        }

        /// <summary>
        /// Writes one byte per character with no encoder, using the character code. Any character
        /// above 255 makes Convert.ToByte throw OverflowException before this call writes anything,
        /// since all bytes are built before Write.
        /// </summary>
        public static void fsprintf(System.IO.FileStream s, string format, Object obj1, Object obj2, Object obj3, Object obj4)
        {
            if (s == null)
                throw new ApplicationException("Stream non valido");
            // genero il testo
            string txt = string.Format(format, obj1, obj2, obj3, obj4);

            // converto in array di bytes
            byte[] bytes = new byte[txt.Length];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = Convert.ToByte(txt[i]);
            s.Write(bytes, 0, bytes.Length);
        }

        public static void fsprintf(System.IO.FileStream s, string format, Object obj1, Object obj2)
        {
            if (s == null)
                throw new ApplicationException("Stream non valido");

            string txt = string.Format(format, obj1, obj2);
            // converto in array di bytes
            byte[] bytes = new byte[txt.Length];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = Convert.ToByte(txt[i]);

            s.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Unlike the one-parameter fprintf, string.Format parses format even with no arguments, so
        /// "{{" becomes "{" and "{0}" throws FormatException.
        /// </summary>
        public static string sprintf(ref string dest, string format)
        {
            dest = string.Format(format);
            return dest;
        }

        public static string sprintf(ref string dest, string format, Object obj1)
        {
            dest = string.Format(format, obj1);
            return dest;
        }

        public static string sprintf(ref string dest, string format, Object obj1, Object obj2)
        {
            dest = string.Format(format, obj1, obj2);
            return dest;
        }

        public static string sprintf(ref string dest, string format, Object obj1, Object obj2, Object obj3)
        {
            dest = string.Format(format, obj1, obj2, obj3);
            return dest;
        }

        public static string sprintf(ref string dest, string format, Object obj1, Object obj2, Object obj3, Object obj4)
        {
            dest = string.Format(format, obj1, obj2, obj3, obj4);
            return dest;
        }

        public static string sprintf(ref string dest, string format, Object obj1, Object obj2, Object obj3, Object obj4, Object obj5)
        {
            dest = string.Format(format, obj1, obj2, obj3, obj4, obj5);
            return dest;
        }

        public static string sprintf(ref string dest, string format, Object obj1, Object obj2, Object obj3, Object obj4, Object obj5, Object obj6)
        {
            dest = string.Format(format, obj1, obj2, obj3, obj4, obj5, obj6);
            return dest;
        }

        public static string sprintf(ref string dest, string format, Object obj1, Object obj2, Object obj3, Object obj4, Object obj5, Object obj6, Object obj7)
        {
            dest = string.Format(format, obj1, obj2, obj3, obj4, obj5, obj6, obj7);
            return dest;
        }

        public static string sprintf(ref string dest, string format, Object obj1, Object obj2, Object obj3, Object obj4, Object obj5, Object obj6, Object obj7, Object obj8)
        {
            dest = string.Format(format, obj1, obj2, obj3, obj4, obj5, obj6, obj7, obj8);
            return dest;
        }

        public static string sprintf(ref string dest, string format, Object obj1, Object obj2, Object obj3, Object obj4, Object obj5, Object obj6, Object obj7, Object obj8, Object obj9)
        {
            dest = string.Format(format, obj1, obj2, obj3, obj4, obj5, obj6, obj7, obj8, obj9);
            return dest;
        }

        public static string sprintf(ref string dest, string format, Object obj1, Object obj2, Object obj3, Object obj4, Object obj5, Object obj6, Object obj7, Object obj8, Object obj9, Object obj10)
        {
            dest = string.Format(format, obj1, obj2, obj3, obj4, obj5, obj6, obj7, obj8, obj9, obj10);
            return dest;
        }

        #endregion
    }
}
