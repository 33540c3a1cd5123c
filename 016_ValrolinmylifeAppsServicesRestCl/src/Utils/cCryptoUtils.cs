/*
 * Turns sync and CGM-reading DTOs into encrypted strings and back. Objects are serialized with
 * Newtonsoft JSON and encrypted with a fresh random IV through iCryptoRijndaelService. The output
 * is the IV's Base64 followed by the ciphertext's Base64. Decryption reverses this by splitting
 * off the first 24 characters as the IV. The secret key is taken as the UTF-8 bytes of a string,
 * so a 32-byte key matches the 256-bit key size.
 */
using System;
using Newtonsoft.Json;
using Valrolin.mylife.Apps.Services.RestCloud.DTO;
using System.Collections.Generic;
using Valrolin.mylife.Apps.Services.RestCloud.Model;

namespace Valrolin.mylife.Apps.Services.RestCloud.Utils
{
    public class cCryptoUtils
    {
        /// <summary>
        /// Sizes are in bits: 128-bit blocks need 16-byte IVs, and 256-bit keys need 32 key bytes,
        /// such as a 32-character ASCII secret.
        /// </summary>
        protected const int ENCRYPTION_BLOCK_SIZE = 128;
        protected const int KEY_BLOCK_SIZE = 256;


        public static string EncryptDto(cSyncDecryptedDto poSyncDecryptedDto, string ptSecretKey, iCryptoRijndaelService poCryptoService)
        {
            // Default JsonConvert settings are used here, so property names keep their C# casing,
            // unlike the camelCase used by the Refit factories.
            string ltSerializedSyncDecryptedDto = JsonConvert.SerializeObject(poSyncDecryptedDto);

            // A new IV per call means that encrypting the same DTO twice gives different output.
            string ltIV = poCryptoService.ProvideInitializationVector(ENCRYPTION_BLOCK_SIZE, KEY_BLOCK_SIZE);

            return EncryptPayload(ltSerializedSyncDecryptedDto, ptSecretKey, ltIV, poCryptoService);
        }

        public static cSyncDecryptedDto DecryptDto(cSyncEncryptedDto poSyncDto, string ptSecretKey, iCryptoRijndaelService poCryptoService)
        {
            // EncryptedRequestBody must hold text in the IV-plus-ciphertext format that
            // EncryptPayload produces.
            string ltDecryptedJson = DecryptStrings(poSyncDto.EncryptedRequestBody, ptSecretKey, poCryptoService);

            return JsonConvert.DeserializeObject<cSyncDecryptedDto>(ltDecryptedJson);
        }

        public static string EncryptDto(cDecryptedCGMReadingDto poDecryptedCGMReadingDto, string ptSecretKey, iCryptoRijndaelService poCryptoService)
        {
            string ltSerializedDecryptedCGMReadingDto = JsonConvert.SerializeObject(poDecryptedCGMReadingDto);

            string ltIV = poCryptoService.ProvideInitializationVector(ENCRYPTION_BLOCK_SIZE, KEY_BLOCK_SIZE);

            return EncryptPayload(ltSerializedDecryptedCGMReadingDto, ptSecretKey, ltIV, poCryptoService);
        }

        public static cDecryptedCGMReadingDto DecryptDto(cEncryptedDto poSyncDto, string ptSecretKey, iCryptoRijndaelService poCryptoService)
        {
            string ltDecryptedJson = DecryptStrings(poSyncDto.EncryptedRequestBody, ptSecretKey, poCryptoService);

            return JsonConvert.DeserializeObject<cDecryptedCGMReadingDto>(ltDecryptedJson);
        }

        public static IList<cCGMReading> DecryptCGMResponse(cResponseWrapper<object> poEncryptedResponse, string ptSecretKey, iCryptoRijndaelService poCryptoService)
        {
            // Data is cast to string, so the wrapper must hold the encrypted text itself, and the
            // decrypted JSON must be an array of readings.
            string ltDecryptedJson = DecryptStrings((string)poEncryptedResponse.Data, ptSecretKey, poCryptoService);

            return JsonConvert.DeserializeObject<IList<cCGMReading>>(ltDecryptedJson);
        }

        private static string EncryptPayload(string ptPayload, string ptSecret, string ptIV, iCryptoRijndaelService poCryptoService)
        {
            try
            {
                byte[] loEncKey = System.Text.Encoding.UTF8.GetBytes(ptSecret);
                byte[] loInitVector = Convert.FromBase64String(ptIV);

                string ltEncryptedString = Convert.ToBase64String(EncryptStringToBytes(ptPayload, loEncKey, loInitVector,poCryptoService));

                // For example, 20 bytes of JSON pad to 32 ciphertext bytes, which are 44 Base64
                // characters after the IV's 24, giving 68 characters in total.
                return Convert.ToBase64String(loInitVector) + ltEncryptedString; // Get the base 64 string representation of both the IV and the encrypted payload
            }
            catch (Exception loEx)
            {
                throw loEx;
            }
        }

        private static byte[] EncryptStringToBytes(string ptPlainText, byte[] paKey, byte[] paIV, iCryptoRijndaelService poCryptoService)
        {
            // Empty strings are rejected like null, each with an ArgumentNullException naming the
            // argument.
            if (ptPlainText == null || ptPlainText.Length <= 0)
                throw new ArgumentNullException("plainText");
            if (paKey == null || paKey.Length == 0)
                throw new ArgumentNullException("Key");
            if (paIV == null || paIV.Length == 0)
                throw new ArgumentNullException("IV");

            return poCryptoService.EncryptStringToBytes(ptPlainText, paKey, paIV, ENCRYPTION_BLOCK_SIZE, KEY_BLOCK_SIZE);
        }

        public static string DecryptStrings(string ptCipherText, string ptKey, iCryptoRijndaelService poCryptoService)
        {
            if (ptCipherText == null || ptCipherText.Length <= 0)
                throw new ArgumentNullException("cipherText");

            if (ptKey == null || ptKey.Length <= 0)
                throw new ArgumentNullException("Key");

            string ltIVString = ptCipherText.Substring(0, 24); // IMPORTANT -> Since we know that we will always only have 16 byte IVs in Base64 format, it should always be 24 chars long
            // Text shorter than 24 characters makes Substring throw an
            // ArgumentOutOfRangeException. The remainder must be valid Base64, or FromBase64String
            // throws a FormatException.
            string ltEncryptedCipherInfo = ptCipherText.Substring(24, ptCipherText.Length - 24);

            // Key bytes are UTF-8, as in EncryptPayload, so the same secret string yields the same
            // key on both sides.
            byte[] loKey = System.Text.Encoding.UTF8.GetBytes(ptKey);
            byte[] loEncValue = Convert.FromBase64String(ltEncryptedCipherInfo);
            byte[] loIVInfo = Convert.FromBase64String(ltIVString);

            return poCryptoService.DecryptStringFromBytes(loKey, loEncValue, loIVInfo, ENCRYPTION_BLOCK_SIZE, KEY_BLOCK_SIZE);
        }

    }

}
