/*
 * Wraps Rijndael for three operations: generating a random Base64 IV, encrypting a string to
 * bytes, and decrypting bytes back to a string. Each operation uses a new Rijndael instance set to
 * the caller's block and key sizes. Mode and padding stay at the Rijndael defaults, CBC and PKCS7,
 * so decryption reverses encryption when it is given the same key, IV and sizes. cCryptoUtils
 * calls these methods with 128-bit blocks and 256-bit keys.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace Valrolin.mylife.Apps.Services.RestCloud.Utils
{
    public class cCryptoRijndaelService : iCryptoRijndaelService
    {
        public byte[] EncryptStringToBytes(string ptPlainText, byte[] paKey, byte[] paIV, int piEncryptionBlockSize, int piKeyBlockSize)
        {
            byte[] loEncrypted;
            using (Rijndael loRijndael = Rijndael.Create())
            {
                // Sizes are in bits. With a 128-bit block the IV must be 16 bytes, or setting IV
                // throws a CryptographicException.
                loRijndael.BlockSize = piEncryptionBlockSize;
                loRijndael.KeySize = piKeyBlockSize;

                loRijndael.Key = paKey;
                loRijndael.IV = paIV;

                ICryptoTransform lrEncryptor = loRijndael.CreateEncryptor(loRijndael.Key, loRijndael.IV);

                using (MemoryStream lrMemoryStream = new MemoryStream())
                {
                    using (CryptoStream lrCryptoStream = new CryptoStream(lrMemoryStream, lrEncryptor, CryptoStreamMode.Write))
                    {
                        // StreamWriter writes UTF-8 without a byte-order mark. Disposing it closes
                        // the CryptoStream, which flushes the final padded block.
                        using (StreamWriter lrStreamWriter = new StreamWriter(lrCryptoStream))
                        {
                            lrStreamWriter.Write(ptPlainText);
                        }

                        // The bytes are read only after the writer is disposed, so the last block
                        // is included; ToArray still works on the closed MemoryStream. For
                        // example, 20 bytes of text pad to 32 bytes of output.
                        loEncrypted = lrMemoryStream.ToArray();
                    }
                }
            }

            return loEncrypted;
        }

        public string ProvideInitializationVector(int piEncryptionBlockSize, int piKeyBlockSize)
        {
            using (Rijndael loRijndael = Rijndael.Create())
            {
                loRijndael.BlockSize = piEncryptionBlockSize;
                loRijndael.KeySize = piKeyBlockSize;
                // Reading IV on a new instance generates a random IV of BlockSize/8 bytes: 128
                // bits gives 16 bytes, which is 24 Base64 characters.
                return Convert.ToBase64String(loRijndael.IV);
            }
        }

        public string DecryptStringFromBytes(byte[] paSecret, byte[] paPayload, byte[] paIV, int piEncryptionBlockSize, int piKeyBlockSize)
        {
            string ltPlaintext;

            // Create an Rijndael object
            // with the specified key and IV.
            using (Rijndael loRijndael = Rijndael.Create())
            {
                // Sizes, key and IV must match those used for encryption. A wrong key typically
                // shows up as a padding CryptographicException while reading.
                loRijndael.KeySize = piKeyBlockSize;
                loRijndael.BlockSize = piEncryptionBlockSize;

                loRijndael.Key = paSecret;
                loRijndael.IV = paIV;

                // Create a decrytor to perform the stream transform.
                ICryptoTransform lrDecryptor = loRijndael.CreateDecryptor(loRijndael.Key, loRijndael.IV);

                // Create the streams used for decryption.
                using (MemoryStream lrMemoryStream = new MemoryStream(paPayload))
                {
                    using (CryptoStream lrCryptoStream = new CryptoStream(lrMemoryStream, lrDecryptor, CryptoStreamMode.Read))
                    {
                        // StreamReader decodes UTF-8 by default, which matches the writer in
                        // EncryptStringToBytes.
                        using (StreamReader lrStreamReader = new StreamReader(lrCryptoStream))
                        {
                            // Read the decrypted bytes from the decrypting stream
                            // and place them in a string.
                            ltPlaintext = lrStreamReader.ReadToEnd();
                        }
                    }
                }
            }

            return ltPlaintext;
        }

    }
}
