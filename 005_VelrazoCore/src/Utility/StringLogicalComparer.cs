/*
 * Compares strings in natural order. A null string sorts before an empty one, and both sort before
 * any other text. A string starting with a non-alphanumeric character sorts before one starting
 * with a letter or digit. Then both strings are walked in step. Letters compare ignoring case,
 * other non-digit characters by code, and digit runs by numeric value through CompareNum. So
 * "file2" sorts before "file10". Only the sign of the result carries meaning.
 */
using System;

namespace Velrazo.Core.Utility
{
    public class StringLogicalComparer
    {
        public static int Compare(string s1, string s2)
        {
            if ((s1 == null) && (s2 == null))
            {
                return (0);
            }
            else if (s1 == null)
            {
                return (-1);
            }
            else if (s2 == null)
            {
                return (1);
            }

            //handle empty strings
            if ((s1.Equals(string.Empty)) && (s2.Equals(string.Empty)))
            {
                return (0);
            }
            else if (s1.Equals(string.Empty))
            {
                return (-1);
            }
            else if (s2.Equals(string.Empty))
            {
                return (1);
            }

            //test for non-alphanumeric character sorting
            bool s1Test = char.IsLetterOrDigit(s1, 0);
            bool s2Test = char.IsLetterOrDigit(s2, 0);

            // Only the first character decides here, e.g. "_b" sorts before "a".
            if ((s1Test) && (!s2Test))
            {
                return (1);
            }
            else if ((!s1Test) && (s2Test))
            {
                return (-1);
            }

            int i1 = 0;
            int i2 = 0;
            int result = 0;

            do
            {
                // Both indexes are in range here, because the end checks below leave the loop as
                // soon as either string is used up.
                bool n1 = char.IsDigit(s1, i1);
                bool n2 = char.IsDigit(s2, i2);

                //test for normal character sorting
                if ((!n1) && (!n2))
                {
                    bool ch1 = char.IsLetter(s1, i1);
                    bool ch2 = char.IsLetter(s2, i2);

                    if (((ch1) && (ch2)) || ((!ch1) && (!ch2)))
                    {
                        if ((ch1) && (ch2))
                        {
                            result = char.ToLower(s1[i1]).CompareTo(char.ToLower(s2[i2]));
                        }
                        else
                        {
                            // Two characters that are neither letters nor digits compare by code
                            // value.
                            result = s1[i1].CompareTo(s2[i2]);
                        }

                        if (result != 0)
                        {
                            return (result);
                        }
                    }
                    else if ((!ch1) && (ch2))
                    {
                        // At the same position a non-letter sorts before a letter, e.g. "a-"
                        // before "ab".
                        return (-1);
                    }
                    else if ((ch1) && (!ch2))
                    {
                        return (1);
                    }
                }
                else if (n1 && n2)
                {
                    // CompareNum moves i1 and i2 to the last digit of each run, so the increments
                    // below step past the numbers.
                    result = CompareNum(s1, ref i1, s2, ref i2);
                    if (result != 0)
                    {
                        return (result);
                    }
                }
                else if (n1)
                {
                    // A digit sorts before a non-digit at the same position, e.g. "a1" before
                    // "ab".
                    return (-1);
                }
                else if (n2)
                {
                    return (1);
                }

                i1++;
                i2++;

                if ((i1 >= s1.Length) && (i2 >= s2.Length))
                {
                    return 0;
                }
                else if (i1 >= s1.Length)
                {
                    // When one string ends while the other goes on, the shorter string is first,
                    // e.g. "ab" before "abc".
                    return -1;
                }
            }
            while (i2 < s2.Length);

            return (1);
        }

        /// <summary>
        /// Compares two digit runs as numbers. Leading zeros are skipped, then the run with more
        /// significant digits is larger. Runs of equal length compare digit by digit, which for
        /// equal lengths matches numeric order. If the values are equal, the run with more leading
        /// zeros sorts first, e.g. "a01" before "a1", and "00" before "0".
        /// </summary>
        private static int CompareNum(string s1, ref int i1, string s2, ref int i2)
        {
            int nzStart1 = i1;
            int nzStart2 = i2;
            int end1 = i1; 
            int end2 = i2;

            ScanNumEnd(s1, i1, ref end1, ref nzStart1);
            ScanNumEnd(s2, i2, ref end2, ref nzStart2);

            int start1 = i1;
            i1 = end1 - 1;
            int start2 = i2;
            i2 = end2 - 1;

            int nzLength1 = end1 - nzStart1;
            int nzLength2 = end2 - nzStart2;

            int result, e1, e2;

            // Different significant lengths decide at once, e.g. "9" vs "10" gives 1 against 2
            // digits, so -1.
            if (nzLength1 < nzLength2)
            {
                return (-1);
            }
            else if (nzLength1 > nzLength2)
            {
                return (1);
            }
            else
            {
                e1 = nzStart1;
                e2 = nzStart2;

                // The equal lengths keep e2 inside s2 while e1 runs up to the last digit of s1.
                while (e1 <= i1)
                {
                    result = s1[e1].CompareTo(s2[e2]);

                    if (result != 0)
                    {
                        return (result);
                    }

                    e1++;
                    e2++;
                }

                int l1, l2;

                l1 = (end1 - start1);
                l2 = (end2 - start2);

                if (l1 == l2)
                {
                    return 0;
                }
                else if (l1 > l2)
                {
                    return -1;
                }

                return 1;
            }
        }

        /// <summary>
        /// Sets end to the first position after the digit run, or s.Length, and sets nzStart past
        /// any leading zeros. For "007x" from 0 that gives end 3 and nzStart 2. An all-zero run
        /// such as "00" gives nzStart equal to end, so its significant length is 0.
        /// </summary>
        private static void ScanNumEnd(string s, int start, ref int end, ref int nzStart)
        {
            nzStart = start;
            end = start;
            bool countZeros = true;

            while (char.IsDigit(s, end))
            {
                if (countZeros && s[end].Equals('0'))
                {
                    nzStart++;
                }
                else
                {
                    countZeros = false;
                }

                end++;

                if (end >= s.Length)
                {
                    break;
                }
            }
        }
    }
}
