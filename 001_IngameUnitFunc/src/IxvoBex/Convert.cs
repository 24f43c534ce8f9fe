/*
 * Converts between byte arrays and uppercase hexadecimal text. Encoding reads a 256-entry table
 * that is built once when the type initializes. Decoding works out each nibble arithmetically from
 * the character codes.
 */
using System;

namespace IxvoBex
{
    /// <summary>
    /// Convert static class
    /// </summary>
    public static class Convert
    {
        private static readonly uint[] _lookup32 = CreateLookup32();

        private static uint[] CreateLookup32()
        {
            uint[] arr = new uint[256];

            for (int i = 0; i < 256; i++)
            {
                string s = i.ToString("X2");
                // Each entry packs the first character into the low 16 bits and the second into
                // the high 16 bits; 0xAB gives "AB", with 'A' low and 'B' high.
                arr[i] = ((uint)s[0]) + ((uint)s[1] << 16);
            }

            return arr;
        }

        /// <summary>
        /// バイトの配列を16進文字列に変える
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static string ByteArrayToHexString(byte[] bytes)
        {
            var lookup32 = _lookup32;

            var result = new char[bytes.Length * 2];

            for (int i = 0; i < bytes.Length; i++)
            {
                var val = lookup32[bytes[i]];
                // The cast keeps only the low half, and the shift brings the second character
                // down.
                result[2 * i] = (char)val;
                result[2 * i + 1] = (char)(val >> 16);
            }

            return new string(result);
        }

        /// <summary>
        /// 16進文字列をバイトの配列に変える
        /// </summary>
        /// <param name="hexString"></param>
        /// <returns></returns>
        public static byte[] HexStringToByteArray(string hexString)
        {
            int NumberChars = hexString.Length;
            byte[] bytes = new byte[NumberChars / 2];
            // A character at or below '@' is a digit and has '0' subtracted; a letter has '7'
            // (code 55) subtracted, so 'A' becomes 10. "1F" gives (1 << 4) + 15 = 31. Characters
            // are read in pairs, so the length must be even. System.Convert is spelled out because
            // this class's own name hides it.
            for (int i = 0; i < NumberChars; i += 2)
                bytes[i / 2] = System.Convert.ToByte((((hexString[i] <= '@') ? (hexString[i] - '0') : (hexString[i] - '7')) << 4) + ((hexString[i + 1] <= '@') ? (hexString[i + 1] - '0') : (hexString[i + 1] - '7')));
            return bytes;
        }
    }
}
