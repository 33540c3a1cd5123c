/*
 * Tests password hashing and user validation: repeated MD5 hashing in upper-case hex, the legacy
 * encryption, creating and checking bcrypt hashes, and the validation errors raised for new users.
 */
using Valrolin.mylife.WebService.Data.Controller;
using Valrolin.mylife.WebService.Data.Exceptions;
using Valrolin.mylife.WebService.Data.Helper;
using Valrolin.mylife.WebService.Data.Models;
using Xunit;

namespace Valrolin.mylife.WebService.Data.Tests
{
    public class cPasswordEncryptorTests
    {
        [Theory]
        [InlineData("abc", 1, "900150983CD24FB0D6963F7D28E17F72")]
        [InlineData("abc", 2, "1CEB3E00BFA610E1C55453734A5C6B7E")]
        public void XMd5HashIsTheUpperHexMd5RepeatedOnItsOwnOutput(string ptInput, int piRounds, string ptExpected)
        {
            // Each round after the first hashes the previous round's hex text, so rounds 1 and 2
            // give different results for the same input.
            Assert.Equal(ptExpected, cCryptHelper.CalculateXMd5Hash(ptInput, piRounds));
        }

        [Fact]
        public void LegacyPasswordIsMd5Repeated32Times()
        {
            Assert.Equal("49A9A8E0200986690F9F7315FED57F38", cPasswordEncryptor.EncryptPassword("secret"));
        }

        [Fact]
        public void BcryptPasswordVerifiesOnlyTheRightClearPassword()
        {
            // Work factor 4 keeps hashing fast in the test; the stored hash must start with its
            // salt.
            cEncryptedPassword loPassword = cPasswordEncryptor.EncryptPasswordWithBCrypt("secret", 4);

            Assert.Equal(4, loPassword.WorkFactor);
            Assert.StartsWith(loPassword.Salt, loPassword.EncryptedPassword);
            Assert.True(cPasswordEncryptor.CheckBcryptPassword(loPassword.EncryptedPassword, "secret"));
            // Verification is case-sensitive, so "Secret" fails against the hash of "secret".
            Assert.False(cPasswordEncryptor.CheckBcryptPassword(loPassword.EncryptedPassword, "Secret"));
        }

        [Fact]
        public void NewUserWithoutUsernameOrWithTooShortPasswordIsRefusedBeforeAnyLookup()
        {
            // A username of only whitespace counts as missing, and the exception names the field
            // in FieldName.
            var loEmpty = Assert.Throws<cFieldValidationException>(() => { cUserController.ValidateUserData(new cMylifeUser { Username = " ", Password = "secret" }); });
            Assert.Equal("Username", loEmpty.FieldName);
            // A two-character password breaks the password policy.
            Assert.Throws<cPasswordPolicyException>(() => { cUserController.ValidateUserData(new cMylifeUser { Username = "user", Password = "ab" }); });
        }
    }
}
