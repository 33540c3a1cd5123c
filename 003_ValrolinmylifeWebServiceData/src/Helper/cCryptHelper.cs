/*
 * Hashes strings for passwords in one of three ways: a single MD5 rendered as uppercase hex;
 * repeated MD5, where each round hashes the previous round's hex text; or BCrypt with a fresh
 * salt, returned together with that salt and the work factor.
 */
using System.Security.Cryptography;
using System.Text;

namespace Valrolin.mylife.WebService.Data.Helper
{
    public static class cCryptHelper
    {
        public static string CalculateMd5Hash(string ptInput)
        {
            MD5 md5 = MD5.Create();
            byte[] input = Encoding.ASCII.GetBytes(ptInput);
            byte[] hash = md5.ComputeHash(input);

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                // X2 gives two uppercase hex digits per byte, so the 16-byte digest becomes 32
                // characters.
                sb.Append(hash[i].ToString("X2"));
            }
            return sb.ToString();
        }

        public static string CalculateXMd5Hash(string ptInput, int piRepeatCount)
        {
            string ltOutputString = ptInput;
            // A count of zero or less returns the input unchanged; with 2 the result is the MD5 of
            // the hex MD5 of the input.
            for (int liC = 0; liC < piRepeatCount; liC++)
            {
                ltOutputString = CalculateMd5Hash(ltOutputString);
            }
            return ltOutputString;
        }
        /// <param name="piWorkFactor">1 - Fast, 31 - Slow</param>
        public static cEncryptedPassword CalculateBCryptHash(string ptInput, int piWorkFactor)
        {
            string hashed;
            string salt = BCrypt.Net.BCrypt.GenerateSalt(piWorkFactor);
            // Hash the password and encrypt it.
            hashed = BCrypt.Net.BCrypt.HashPassword(ptInput, salt);
            // Method is left null here.
            cEncryptedPassword result = new cEncryptedPassword() { WorkFactor = piWorkFactor, EncryptedPassword = hashed, Salt = salt };
            return result;
        }
    }

    public class cEncryptedPassword
    {
        public string Salt { get; set; }
        public string EncryptedPassword { get; set; }
        public int WorkFactor { get; set; }
        public string Method { get; set; }
    }   
}
