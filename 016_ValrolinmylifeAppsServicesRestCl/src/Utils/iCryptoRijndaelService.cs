/*
 * Contract for a symmetric encryption helper: encrypt a string with a key and IV, produce an IV as
 * a string, and decrypt bytes back to text. Each method takes the block size and the key size.
 */
using System.Security.Cryptography;

namespace Valrolin.mylife.Apps.Services.RestCloud.Utils
{
    public interface iCryptoRijndaelService
    {
        byte[] EncryptStringToBytes(string ptPlainText, byte[] paKey, byte[] paIV, int piEncryptionBlockSize, int piKeyBlockSize);
        string ProvideInitializationVector(int piEncryptionBlockSize, int piKeyBlockSize);
        string DecryptStringFromBytes(byte[] paSecret, byte[] paPayload, byte[] paIV, int piEncryptionBlockSize, int piKeyBlockSize);
    }
}
