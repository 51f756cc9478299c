using System;
using System.Text;

namespace PxEtCatConfig.Data
{
    public static class DataConverter
    {
        /// <summary>
        /// Convert one integer number to its equivalent hex string
        /// </summary>
        /// <param name="val">Original value</param>
        /// <returns></returns>
        public static string Int64ToHexString(Int64 val)
        {
            // Yields lowercase hex without leading zeros; a negative value gives its 16-digit
            // two's complement, so -1 becomes ffffffffffffffff.
            string tempVal = Convert.ToString(val, 16);

            //
            // Pad string to even number of bytes
            if (tempVal.Length % 2 != 0)
            {
                tempVal = "0" + tempVal;
            }

            //
            // Convert to word array (low word is at first position)
            StringBuilder tempVal2 = new StringBuilder();
            // Digit pairs are reversed, least significant byte first: 0x1234 gives "1234", then
            // "3412".
            for (int i = 0; i < tempVal.Length; i += 2)
            {
                string word = tempVal.Substring(i, 2);
                tempVal2.Insert(0, word);
            }

            string hexVal = tempVal2.ToString();

            //
            // Align to 64bit
            if (16 - hexVal.Length > 0)
            {
                // Zero-fills on the right to 16 digits, so 0x1234 ends as "3412000000000000" and 0
                // as sixteen zeros.
                hexVal = hexVal.PadRight(16, '0');
            }

            return hexVal;
        }

        /// <summary>
        /// Convert one hex string value to signed 64bit long value
        /// </summary>
        /// <param name="val">Hex string value</param>
        /// <returns></returns>
        public static Int64 HexStringToInt64(string val)
        {
            return 0;
        }
    }
}
