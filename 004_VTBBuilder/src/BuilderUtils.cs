/*
 * Gives the builder C-style string, number and output helpers built on .NET: character patching,
 * path and hex-literal normalisation, numeric checks, bounded copy and compare, conversions, and
 * printf-like writers. The sprintf and fsprintf overloads, and the fprintf overloads that take
 * arguments, use .NET composite placeholders such as {0}, not C percent specifiers; the counted
 * overloads differ only in how many values they pass. The numeric helpers call the ValueConverter
 * Create methods before reading its static fields, so those calls must stay ahead of the reads.
 * The class keeps no state of its own.
 */
using System;
using System.IO;
using Velrazo.Protocolls;

namespace VTBBuilder
{
    /// <summary>
    /// Implementa alre funzionalità C-like
    /// </summary>
    internal static class BuilderUtils
    {
        /// <summary>
        /// Setta un carattere in una stringa
        /// </summary>
        /// <param name="str">Stringa obj</param>
        /// <param name="idx">Indice della posizione del carattere</param>
        /// <param name="ch">Carattere</param>
        public static void SetChar(ref String str, Int32 idx, Char ch)
        {
            // A null string and a negative index both raise ApplicationException.
            if (str == null)
                throw new ApplicationException("Object string not valid");
            
            if (idx < 0)
                throw new ApplicationException("Index out of range in string object");

            Char[] buf = null;
            // An index at or past the end grows the string to idx + 1 chars, and the gap is filled
            // with '\0' because a new char array starts zeroed. For example, "ab" with idx 4 and
            // 'x' gives "ab\0\0x".
            if (str.Length <= idx)
            {
                buf = new Char[idx + 1];
                str.CopyTo(0, buf, 0, str.Length);
                buf[idx] = ch;
            }
            else
            {
                // Inside the string, only the one character is replaced, on a copied array.
                buf = str.ToCharArray();
                buf[idx] = ch;
            }

            // Strings are immutable, so the result reaches the caller only through the ref
            // parameter.
            str = new string(buf);
        }

        /// <summary>
        /// Normalizza il nome del percorso aggiungendo se necessario il segno '\'
        /// </summary>
        /// <param name="pth">nome percorso</param>
        /// <returns>Percorso modificato</returns>
        public static String NormalizzaPath(String pth)
        {
            // A path ending in a backslash is returned as it is; otherwise the platform separator
            // is appended, so "C:\dir" becomes "C:\dir\". An empty string also comes back
            // unchanged, because LastIndexOf gives -1, which equals Length - 1.
            if(pth.LastIndexOf(@"\") == (pth.Length - 1))
                return pth;
            return pth + Path.DirectorySeparatorChar;
        }

        public static Boolean ContrHex(this String str, ref String ret)
        {
            // ret starts as the input, so on false the caller gets the string untouched.
            ret = str;
            if (str.Length < 2)
                return false;

            // Only the uppercase "0X" prefix is recognised, so "0x1f" returns false and stays as
            // it is. Invalid hex digits after the prefix throw FormatException.
            if (str[0] == '0' && str[1] == 'X')
            {
                // Convert.ToUInt32 with base 16 accepts the "0X" prefix. Values beyond the UInt32
                // range throw OverflowException, for example "0XFFFFFFFFF".
                Int64 Numero = Convert.ToUInt32(str, 16);
                // The value is returned in decimal, so "0X1F" becomes "31".
                ret = Numero.ToString();

                return true;
            }

            return false;
        }

        public static Boolean IsNumeric(String str)
        {
            if (String.IsNullOrEmpty(str))
                return false;

            ValueConverter.CreateNumericInfo();
            String sTmp = str;
            // One leading sign is stripped before matching, so "-3.5" is tested as "3.5" and "--5"
            // as "-5".
            if (str.IndexOf("+") == 0 || str.IndexOf("-") == 0)
                sTmp = sTmp.Substring(1);

            // The regex fields read below must be created by these calls first.
            ValueConverter.CreateExRegex();
            ValueConverter.CreateNumRegex();
            ValueConverter.CreateDoubleRegex();

            // A match on either ValueConverter regex makes the result true. Null or empty input
            // has already returned false.
            if (ValueConverter._doubleRegex.IsMatch(sTmp))
                return true;
            if (ValueConverter._numRegex.IsMatch(sTmp))
                return true;

            return false;
        }

        public static String strncpy(ref String dest, String src, Int32 count)
        {
            // count is clamped to the source length, so src "abc" with count 10 yields "abc".
            // Unlike C, nothing is padded, and a negative count makes Substring throw.
            if (count > src.Length)
                count = src.Length;

            dest = src.Substring(0, count);
            return dest;
        }

        public static Int32 strncmp(String str1, String str2, Int32 num)
        {
            Int32 ret = 0;
            try
            {
                // Compares at most num chars from the start of each string under the current
                // culture and returns a value below, equal to or above zero.
                ret = String.Compare(str1, 0, str2, 0, num);
            }
            catch(Exception ex)
            {
                // Any failure, such as a negative num, is rethrown as ApplicationException with
                // the three arguments appended to the message.
                String sRet = ex.Message;
                sRet += "\nStr1:" + str1 + "\nStr2:" + str2 + "\nNum:" + num.ToString() + "\n";
                throw new ApplicationException(sRet);
            }
            return ret;
        }

        /// <summary>
        /// Confronta una stringa all'interno di una stringa appartenente ad un array
        /// </summary>
        /// <param name="Str">Stringa obj</param>
        /// <param name="Comp">Stringa da confrontare</param>
        /// <param name="Start">Posizione di partenza</param>
        /// <returns>Vero se le stringhe sono uguali</returns>
        public static Boolean StrNcmp(String Str, String Comp, Int32 Start)
        {
            try
            {
                // These length checks keep Substring in range, so an overrun returns false instead
                // of throwing. For example, Str "ABCDEF" with Comp "EF" at Start 4 compares "EF"
                // and returns true, while Start 5 fails the check because 5 + 2 > 6.
                if (Str.Length < Comp.Length)
                    return false;

                if (Start + Comp.Length > Str.Length)
                    return false;

                // Equality here is ordinal, so case and culture are not ignored.
                if (Str.Substring(Start, Comp.Length) == Comp)
                    return true;

                return false;
            }
            catch
            {
                // A null argument or a negative Start ends here as false.
                return false;
            }
        }

        /// <summary>
        /// Returns a 1-based position like Basic InStr, but -1 rather than 0 when nothing is found.
        /// </summary>
        public static Int32 InStr(Int32 StartIdx, String src, String find)
        {
            // A negative start is treated as 0.
            if (StartIdx < 0) StartIdx = 0;
            Int32 pos;
            try
            {
                // A start past the end, or a null src or find, throws and is reported as -1 below.
                pos = src.IndexOf(find, StartIdx);

                // A zero-based hit is shifted to 1-based, so finding "c" in "abc" gives 3.
                if (pos == -1)
                    pos = -1;
                else
                    pos++;
            }
            catch (Exception)
            {
                pos = -1;
            }

            return pos;
        }

        public static Double atof(String str)
        {
            // Parsing uses the format provider ValueConverter._ni, which must be created first. A
            // null string gives 0, and text that does not parse throws FormatException.
            ValueConverter.CreateNumericInfo();
            return (Double)(Convert.ToDouble(str, ValueConverter._ni));
        }

        public static Int32 atol(String str)
        {
            ValueConverter.CreateNumericInfo();
            // atol parses exactly as atoi does and also returns a 32-bit value.
            return Convert.ToInt32(str, ValueConverter._ni);   
        }

        public static Int32 atoi(String str)
        {
            ValueConverter.CreateNumericInfo();
            return Convert.ToInt32(str, ValueConverter._ni);
        }

        public static String ltoa(Int32 ret, ref String str, Int32 baseConv)
        {
            // Convert.ToString accepts only bases 2, 8, 10 and 16, and any other base throws
            // ArgumentException. Digits are lowercase and negative values outside base 10 come out
            // as two's complement: 255 in base 16 is "ff" and -1 is "ffffffff".
            str = Convert.ToString(ret, baseConv);
            return str;
        }

        public static void fprintf(StreamWriter s, String format)
        {
            // A null writer raises ApplicationException in every fprintf overload.
            if (s == null)
                throw new ApplicationException("Stream non valido");

            // With no arguments the text is written literally, so braces are not treated as
            // placeholders.
            s.Write(format);
        }

        public static void fprintf(StreamWriter s, String format, Object obj1)
        {
            if (s == null)
                throw new ApplicationException("Stream non valido");

            // Placeholders are composite items such as "{0}", not C specifiers such as "%d".
            s.Write(format, obj1);
        }

        public static void fprintf(StreamWriter s, String format, Object obj1, Object obj2)
        {
            if (s == null)
                throw new ApplicationException("Stream non valido");

            // From two values upward they are packed into an array for the params overload of
            // Write.
            s.Write(format, new Object[] { obj1, obj2 });
        }

        public static void fprintf(StreamWriter s, String format, Object obj1, Object obj2, Object obj3)
        {
            if (s == null)
                throw new ApplicationException("Stream non valido");

            s.Write(format, new Object[] { obj1, obj2, obj3 });
        }

        public static void fprintf(StreamWriter s, String format, Object obj1, Object obj2, Object obj3, Object obj4)
        {
            if (s == null)
                throw new ApplicationException("Stream non valido");

            s.Write(format, new Object[] { obj1, obj2, obj3, obj4 });
        }

        public static void fprintf(StreamWriter s, String format, Object obj1, Object obj2, Object obj3, Object obj4, Object obj5)
        {
            if (s == null)
                throw new ApplicationException("Stream non valido");

            s.Write(format, new Object[] { obj1, obj2, obj3, obj4, obj5 });
        }

        public static void fprintf(StreamWriter s, String format, Object obj1, Object obj2, Object obj3, Object obj4, Object obj5, Object obj6)
        {
            if (s == null)
                throw new ApplicationException("Stream non valido");

            s.Write(format, new Object[] { obj1, obj2, obj3, obj4, obj5, obj6 });
        }

        public static void fprintf(StreamWriter s, String format, Object obj1, Object obj2, Object obj3, Object obj4, Object obj5, Object obj6, Object obj7)
        {
            if (s == null)
                throw new ApplicationException("Stream non valido");

            s.Write(format, new Object[] { obj1, obj2, obj3, obj4, obj5, obj6, obj7 });
        }

        public static void fprintf(StreamWriter s, String format, Object obj1, Object obj2, Object obj3, Object obj4, Object obj5, Object obj6, Object obj7, Object obj8)
        {
            if (s == null)
                throw new ApplicationException("Stream non valido");

            s.Write(format, new Object[] { obj1, obj2, obj3, obj4, obj5, obj6, obj7, obj8 });
        }

        public static void fprintf(StreamWriter s, String format, Object obj1, Object obj2, Object obj3, Object obj4, Object obj5, Object obj6, Object obj7, Object obj8, Object obj9)
        {
            if (s == null)
                throw new ApplicationException("Stream non valido");

            s.Write(format, new Object[] { obj1, obj2, obj3, obj4, obj5, obj6, obj7, obj8, obj9 });
        }

        public static void fprintf(StreamWriter s, String format, Object obj1, Object obj2, Object obj3, Object obj4, Object obj5, Object obj6, Object obj7, Object obj8, Object obj9, Object obj10)
        {
            if (s == null)
                throw new ApplicationException("Stream non valido");

            // A placeholder index beyond the supplied values throws FormatException.
            s.Write(format, new Object[] { obj1, obj2, obj3, obj4, obj5, obj6, obj7, obj8, obj9, obj10 });
        }

        public static void fsprintf(FileStream s, String format, Object obj1, Object obj2, Object obj3, Object obj4)
        {
            if (s == null)
                throw new ApplicationException("Stream non valido");

            // The text is formatted in full before anything is written to the stream.
            String sTemp = String.Format(format, new Object[] { obj1, obj2, obj3, obj4 });
            Byte[] buf = new Byte[sTemp.Length];
            for (Int32 iCont = 0; iCont < buf.Length; iCont++)
                buf[iCont] = Convert.ToByte(sTemp[iCont]);

            // Bytes go to the stream's current position, and no newline or encoding preamble is
            // added.
            s.Write(buf, 0, buf.Length);
        }

        public static void fsprintf(FileStream s, String format, Object obj1, Object obj2)
        {
            if (s == null)
                throw new ApplicationException("Stream non valido");

            // Uses the same one-byte-per-char conversion as the four-value version, here with two
            // values.
            String sTemp = String.Format(format, new Object[] { obj1, obj2});
            Byte[] buf = new Byte[sTemp.Length];
            for (Int32 iCont = 0; iCont < buf.Length; iCont++)
                buf[iCont] = Convert.ToByte(sTemp[iCont]);

            s.Write(buf, 0, buf.Length);
        }

        public static String sprintf(ref String dest, String format)
        {
            // Even with no values the format is parsed, so "{{" becomes "{" and any "{0}" throws
            // FormatException.
            dest = String.Format(format, new Object[] {});
            return dest;
        }

        public static String sprintf(
            ref String dest, 
            String format, 
            Object obj1
        )
        {
            // The result is stored in dest and also returned.
            dest = String.Format(format, obj1);
            return dest;
        }

        public static String sprintf(
            ref String dest, 
            String format, 
            Object obj1, 
            Object obj2
        )
        {
            dest = String.Format(format, obj1, obj2);
            return dest;
        }

        public static String sprintf(
            ref String dest, 
            String format, 
            Object obj1, 
            Object obj2, 
            Object obj3
        )
        {
            dest = String.Format(format, obj1, obj2, obj3);
            return dest;
        }

        public static String sprintf(
            ref String dest, 
            String format, 
            Object obj1, 
            Object obj2,
            Object obj3,
            Object obj4
        )
        {
            // A null value formats as empty text.
            dest = String.Format(format, new Object[] { obj1, obj2, obj3, obj4 });
            return dest;
        }

        public static String sprintf(
            ref String dest, 
            String format, 
            Object obj1, 
            Object obj2, 
            Object obj3,
            Object obj4,
            Object obj5
        )
        {
            dest = String.Format(format, new Object[] { obj1, obj2, obj3, obj4, obj5 });
            return dest;
        }

        public static String sprintf(
            ref String dest, 
            String format, 
            Object obj1, 
            Object obj2, 
            Object obj3,
            Object obj4,
            Object obj5,
            Object obj6
        )
        {
            dest = String.Format(format, new Object[] { obj1, obj2, obj3, obj4, obj5, obj6 });
            return dest;
        }

        public static String sprintf(
            ref String dest,
            String format,
            Object obj1,
            Object obj2,
            Object obj3,
            Object obj4,
            Object obj5,
            Object obj6,
            Object obj7
        )
        {
            dest = String.Format(format, new Object[] {
                obj1, obj2, obj3, obj4, obj5, obj6, obj7
            });
            return dest;
        }

        public static String sprintf(
            ref String dest,
            String format,
            Object obj1,
            Object obj2,
            Object obj3,
            Object obj4,
            Object obj5,
            Object obj6,
            Object obj7,
            Object obj8
        )
        {
            dest = String.Format(format, new Object[] {
                obj1, obj2, obj3, obj4, obj5, obj6, obj7, obj8
            });
            return dest;
        }

        public static String sprintf(
            ref String dest,
            String format,
            Object obj1,
            Object obj2,
            Object obj3,
            Object obj4,
            Object obj5,
            Object obj6,
            Object obj7,
            Object obj8,
            Object obj9
        )
        {
            dest = String.Format(format, new Object[] {
                obj1, obj2, obj3, obj4, obj5, obj6, obj7, obj8, obj9
            });
            return dest;
        }

        public static String sprintf(
            ref String dest,
            String format,
            Object obj1,
            Object obj2,
            Object obj3,
            Object obj4,
            Object obj5,
            Object obj6,
            Object obj7,
            Object obj8,
            Object obj9,
            Object obj10
        )
        {
            // Placeholders may refer to {0} through {9}, in any order and more than once.
            dest = String.Format(format, new Object[] {
                obj1, obj2, obj3, obj4, obj5, obj6, obj7, obj8, obj9, obj10
            });
            return dest;
        }
    }
}
