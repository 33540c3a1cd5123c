namespace Valrolin.mylife.Core.Common.Tools
{
    /// <summary>
    /// The pump's CRC-32 (polynomial 0x04C11DB7, not reflected, start value 0xFFFFFFFF, no final
    /// XOR). It works on 32-bit words, so callers pass each word with its bytes reversed.
    /// </summary>
    public static class cCRC32_YspopumpImport
    {
        public static uint ComputeChecksum(byte[] paBytes)
        {
            uint liCRC = 0xFFFFFFFF;
            foreach (byte lbValue in paBytes)
            {
                liCRC ^= (uint)lbValue << 24;
                for (int liBit = 0; liBit < 8; liBit++)
                {
                    liCRC = (liCRC & 0x80000000) != 0 ? (liCRC << 1) ^ 0x04C11DB7 : liCRC << 1;
                }
            }
            return liCRC;
        }
    }
}
