/*
 * Password hashing entry points that delegate to cCryptHelper: 32 chained MD5 rounds, or BCrypt at
 * a chosen work load, plus BCrypt verification.
 */
namespace Valrolin.mylife.WebService.Data.Helper
{
    public static class cPasswordEncryptor
    {
        private const int PASSWORD_ENCRYPT_COUNT = 32;

        public static string EncryptPassword(string ptOriginalPassword)
        {
            return cCryptHelper.CalculateXMd5Hash(ptOriginalPassword, PASSWORD_ENCRYPT_COUNT);
        }

        public static cEncryptedPassword EncryptPasswordWithBCrypt(string ptOriginalPassword, int piWorkLoad)
        {
            return cCryptHelper.CalculateBCryptHash(ptOriginalPassword, piWorkLoad);            
        }

        public static bool CheckBcryptPassword(string ptEncryptedPassword, string ptClearPassword)
        {
            // BCrypt.Verify takes the clear password first, the reverse of this method's parameter
            // order.
            return BCrypt.Net.BCrypt.Verify(ptClearPassword, ptEncryptedPassword);
        }
    }
}
