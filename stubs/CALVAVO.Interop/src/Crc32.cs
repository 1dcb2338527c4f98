// Stand-in for the native CALVAVO.Interop.dll (the controller's own XML-to-binary converter and
// rule checker), which cannot be had. See README.md, "Stand-ins".
using System;

namespace CALVAVO
{
    /// <summary>
    /// CRC-32 as used by zip and Ethernet (reflected polynomial 0xEDB88320, initial value and final
    /// XOR 0xFFFFFFFF), so "123456789" gives 0xCBF43926.
    /// </summary>
    internal static class Crc32
    {
        #region Private Members

        private const UInt32 POLYNOMIAL = 0xEDB88320;

        private static readonly UInt32[] _table = CreateTable();

        private static UInt32[] CreateTable()
        {
            var table = new UInt32[256];
            for (UInt32 n = 0; n < 256; n++)
            {
                UInt32 c = n;
                for (int k = 0; k < 8; k++)
                {
                    c = (c & 1) != 0 ? POLYNOMIAL ^ (c >> 1) : c >> 1;
                }
                table[n] = c;
            }
            return table;
        }

        #endregion

        #region Public Members

        /// <summary>
        /// CRC-32 of count bytes of data, starting at offset.
        /// </summary>
        public static UInt32 Compute(byte[] data, int offset, int count)
        {
            if (data == null) throw new ArgumentNullException("data");
            if (offset < 0 || count < 0 || offset > data.Length - count)
            {
                throw new ArgumentOutOfRangeException("count");
            }

            UInt32 crc = 0xFFFFFFFF;
            for (int i = offset; i < offset + count; i++)
            {
                crc = _table[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            }
            return crc ^ 0xFFFFFFFF;
        }

        #endregion
    }
}
