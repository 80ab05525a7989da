namespace Lormevex.Management.Manager.Common
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;

    /// <summary>
    /// Turns binary and date values into the text shown in grids, and that binary text back into
    /// bytes. Bytes are written as "0x" followed by two hex digits per byte.
    /// </summary>
    public static class StringConverters
    {
        public static string ByteArrayToString(IEnumerable<byte> bytes)
        {
            if (bytes == null)
            {
                return string.Empty;
            }
            var result = new StringBuilder("0x");
            foreach (var b in bytes)
            {
                result.Append(b.ToString("X2", CultureInfo.InvariantCulture));
            }
            return result.ToString();
        }

        /// <summary>
        /// Reads text written by ByteArrayToString; the "0x" prefix may be left out. Throws
        /// FormatException for an odd number of digits or a character that is not a hex digit.
        /// </summary>
        public static byte[] StringToByteArray(string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            var hex = value.Trim();
            if (hex.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                hex = hex.Substring(2);
            }
            if (hex.Length % 2 != 0)
            {
                throw new FormatException("A byte string needs two hex digits per byte.");
            }
            var result = new byte[hex.Length / 2];
            for (var i = 0; i < result.Length; i++)
            {
                result[i] = byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }
            return result;
        }

        /// <summary>
        /// Date and time in the user's culture, with seconds.
        /// </summary>
        public static string DateTimeToString(DateTime value)
        {
            return value.ToString("G", CultureInfo.CurrentCulture);
        }
    }
}
