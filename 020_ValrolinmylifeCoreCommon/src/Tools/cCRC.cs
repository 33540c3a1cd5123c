using System.Text;

namespace Valrolin.mylife.Core.Common.Tools
{
    /// <summary>
    /// CRC-32 as used by zip (polynomial 0xEDB88320, reflected, start and final value 0xFFFFFFFF).
    /// </summary>
    public static class cCRC
    {
        #region Private Fields

        private static readonly uint[] saTable = CreateTable();

        #endregion

        #region Public Methods

        /// <summary>
        /// Checksum over all given arrays, taken one after the other as one byte sequence.
        /// </summary>
        public static uint CRC32(params byte[][] paArrays)
        {
            uint liCRC = 0xFFFFFFFF;
            foreach (byte[] laArray in paArrays)
            {
                foreach (byte lbValue in laArray)
                {
                    liCRC = saTable[(liCRC ^ lbValue) & 0xFF] ^ (liCRC >> 8);
                }
            }
            return liCRC ^ 0xFFFFFFFF;
        }

        /// <summary>
        /// The UTF-8 bytes of the text; null gives no bytes.
        /// </summary>
        public static byte[] ToByteArray(string ptText)
        {
            return ptText == null ? new byte[0] : Encoding.UTF8.GetBytes(ptText);
        }

        #endregion

        #region Private Methods

        private static uint[] CreateTable()
        {
            var laTable = new uint[256];
            for (uint liIndex = 0; liIndex < 256; liIndex++)
            {
                uint liValue = liIndex;
                for (int liBit = 0; liBit < 8; liBit++)
                {
                    liValue = (liValue & 1) != 0 ? (liValue >> 1) ^ 0xEDB88320 : liValue >> 1;
                }
                laTable[liIndex] = liValue;
            }
            return laTable;
        }

        #endregion
    }
}
