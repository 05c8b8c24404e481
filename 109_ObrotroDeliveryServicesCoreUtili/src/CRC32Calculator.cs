using System.Globalization;
using System.Text;

namespace Obrotro.DeliveryServices.CoreUtilities
{
    /// <summary>
    /// CRC-32 (IEEE 802.3, reflected polynomial 0xEDB88320) of a string's UTF-8 bytes.
    /// </summary>
    public static class CRC32Calculator
    {
        private static readonly uint[] Table = CreateTable();

        /// <summary>
        /// The checksum as eight lower-case hexadecimal digits; null for null.
        /// </summary>
        public static string GetCRC32Hash(string value)
        {
            if (value == null)
                return null;

            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(value))
            {
                crc = Table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            }
            return (~crc).ToString("x8", CultureInfo.InvariantCulture);
        }

        private static uint[] CreateTable()
        {
            var table = new uint[256];
            for (uint i = 0; i < table.Length; i++)
            {
                uint entry = i;
                for (int bit = 0; bit < 8; bit++)
                {
                    entry = (entry & 1) != 0 ? 0xEDB88320 ^ (entry >> 1) : entry >> 1;
                }
                table[i] = entry;
            }
            return table;
        }
    }
}
