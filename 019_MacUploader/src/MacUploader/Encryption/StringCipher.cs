/*
 * Writes and reads a Base64 string laid out as the salt (16 bytes), then the IV (one AES block, 16
 * bytes), then the cipher text. Encrypt draws a fresh random salt and IV on each call, so equal
 * inputs give different outputs. Decrypt reads the salt back, derives the same key through
 * CreateAes and uses the stored IV.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace MacUploader.Encryption
{
    /// <summary>
    /// Encrypts the settings stored in the user defaults: AES with a key derived from the
    /// program's pass phrase and a random salt; salt and IV travel in front of the cipher text,
    /// all Base64.
    /// </summary>
    public static class StringCipher
    {
        private const string PASS_PHRASE = "MacUploader.cSettings";
        private const int SALT_SIZE = 16;
        /// <summary>
        /// PBKDF2 iteration count. Changing it, the pass phrase or SALT_SIZE leaves strings that
        /// are already stored impossible to decrypt.
        /// </summary>
        private const int DERIVATION_ITERATIONS = 1000;

        public static string Encrypt(string ptPlainText)
        {
            var laSalt = new byte[SALT_SIZE];
            using (var loRandom = RandomNumberGenerator.Create())
            {
                loRandom.GetBytes(laSalt);
            }

            using (var loAes = CreateAes(laSalt))
            using (var loStream = new MemoryStream())
            {
                // The salt and IV are written before the CryptoStream opens, so they stay
                // unencrypted at the front where Decrypt expects them.
                loAes.GenerateIV();
                loStream.Write(laSalt, 0, laSalt.Length);
                loStream.Write(loAes.IV, 0, loAes.IV.Length);
                // Disposing the CryptoStream flushes the final padded block. ToArray still works
                // on the MemoryStream after the CryptoStream closes it.
                using (var loCrypto = new CryptoStream(loStream, loAes.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    // Null is encrypted as empty text, so decrypting the result gives an empty
                    // string, not null.
                    var laPlain = Encoding.UTF8.GetBytes(ptPlainText ?? "");
                    loCrypto.Write(laPlain, 0, laPlain.Length);
                }
                return Convert.ToBase64String(loStream.ToArray());
            }
        }

        public static string Decrypt(string ptCipherText)
        {
            var laAll = Convert.FromBase64String(ptCipherText);
            var laSalt = new byte[SALT_SIZE];
            Array.Copy(laAll, laSalt, SALT_SIZE);

            using (var loAes = CreateAes(laSalt))
            {
                // AES BlockSize is 128 bits, so the IV is 16 bytes.
                var laIV = new byte[loAes.BlockSize / 8];
                Array.Copy(laAll, SALT_SIZE, laIV, 0, laIV.Length);
                loAes.IV = laIV;
                // Example: 16 salt bytes plus 16 IV bytes put the cipher text at offset 32.
                int liOffset = SALT_SIZE + laIV.Length;
                using (var loDecryptor = loAes.CreateDecryptor())
                {
                    var laPlain = loDecryptor.TransformFinalBlock(laAll, liOffset, laAll.Length - liOffset);
                    return Encoding.UTF8.GetString(laPlain);
                }
            }
        }

        private static Aes CreateAes(byte[] paSalt)
        {
            var loAes = Aes.Create();
            using (var loKey = new Rfc2898DeriveBytes(PASS_PHRASE, paSalt, DERIVATION_ITERATIONS))
            {
                // 32 bytes give an AES-256 key; the default CBC mode with PKCS7 padding is kept.
                loAes.Key = loKey.GetBytes(32);
            }
            return loAes;
        }
    }
}
