using System;
using System.Text;

namespace Velrazo.Core.Extensions
{
    public static class PxStringExtension
    {
        /// <summary>
        /// Insert a number of pattern strings at a pre specified position into the string
        /// </summary>
        /// <param name="str">Original string</param>
        /// <param name="pattern">the pattern string to insert</param>
        /// <param name="num">how many times insert pattern string</param>
        /// <param name="startPos">start position for insertion</param>
        /// <returns>modified string</returns>
        public static String AddCharsAtPosition(this String str, String pattern, Int32 num, Int32 startPos)
        {
            String result = str;
            if (string.IsNullOrEmpty(pattern)) { return result; }
            if (num <= 0) { return result; }
            // A startPos equal to the length is rejected, so the pattern cannot be appended at the
            // end. A null str throws here.
            if ((startPos < 0) || (startPos >= str.Length)) { return result; }

            StringBuilder sb = new StringBuilder();
            // For example, "ab".AddCharsAtPosition("-", 3, 1) gives "a---b".
            for (int i = 0; i < num; i++)
                sb.Append(pattern);

            result = result.Insert(startPos, sb.ToString());

            return result;
        }
    }
}
