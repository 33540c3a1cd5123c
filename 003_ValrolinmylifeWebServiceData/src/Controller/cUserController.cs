/*
 * Manages user accounts in the local user table through typed table adapters and keeps a remote
 * user store, reached through cUserLocationServiceProxy, in step with it. Sign-in either compares
 * a stored password string directly or checks it with BCrypt. To create an account, callers run
 * ValidateUserData and then InsertNewUser, which writes the local row, registers the user remotely
 * and deletes the local row again if that fails. Tokens from CreateNewUserConfirmation are stored
 * with an action and an expiry; the ...ByToken methods later look them up by token and action,
 * apply the change to the user and mostly delete the row. Each method opens its own adapter or
 * proxy, so apart from the denied-country list nothing is shared between calls.
 */
using BCrypt.Net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.ServiceModel;
using System.Text;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.WebService.Data.DataSetMylifeTableAdapters;
using Valrolin.mylife.WebService.Data.Exceptions;
using Valrolin.mylife.WebService.Data.Helper;
using Valrolin.mylife.WebService.Data.Models;
using Valrolin.mylife.WebService.Data.Proxy;

namespace Valrolin.mylife.WebService.Data.Controller
{
    /// <summary>
    /// Controller class for mylife.web.tool users.
    /// </summary>
    public static class cUserController
    {
        #region const
        /// <summary>
        /// Added to the local current time in CreateNewUserConfirmation to give the stored expiry
        /// of each new token.
        /// </summary>
        private const int TOKEN_EXPIRATION_HOURS = 72;
        /// <summary>
        /// Upper bounds used by ValidateUserData through ValidateStringLength; a value exactly at
        /// the limit passes.
        /// </summary>
        private const int MAX_USERNAME_LENGTH = 50;
        private const int MAX_PASSWORD_LENGTH = 400;
        private const int MAX_COUNTRY_LENGTH = 50;
        private const int MAX_FIRSTNAME_LENGTH = 50;
        private const int MAX_LASTNAME_LENGTH = 50;

        /// <summary>
        /// Public so callers can apply the same minimum; ValidateUserData checks it against the
        /// untrimmed password before any trimming happens.
        /// </summary>
        public const int MIN_PASSWORD_LENGTH = 3;

        /// <summary>
        /// Passed to cFieldValidationException so the fault names the field that failed, not just
        /// the error key.
        /// </summary>
        private const string FIELD_NAME_USERNAME = "Username";
        private const string FIELD_NAME_PASSWORD = "Password";
        private const string FIELD_NAME_COUNTRY = "Country";
        private const string FIELD_NAME_FIRSTNAME = "Firstname";
        private const string FIELD_NAME_LASTNAME = "Lastname";

        #region imported from version 1 of MyLife.Web.Tool

        /// <summary>
        /// ValidateUserData compares it with the country after trimming and lower-casing, so
        /// entries only match when stored in lower case.
        /// </summary>
        private static List<string> moDeniedCountries = new List<string>();

        #endregion imported from version 1 of MyLife.Web.Tool

        #endregion const

        /// <summary>
        /// Function to check whether a user can log in or not.
        /// </summary>
        /// <param name="ptUserName">Username of the user.</param>
        /// <param name="ptEnryptedPassword">Encrypted password entered by the user.</param>
        /// <returns>Returns the user object if the user can log in. Otherwise <c>null</c> is returned.</returns>
        public static DataSetMylife.T_USERRow LogIn(bool pbIsBCrypted, string ptUserName, string ptEnryptedPassword)
        {
            try
            {
                // The flag picks the comparison. False means the caller's string must equal the
                // stored PASSWORD column exactly. True means the stored value is treated as a
                // BCrypt hash and checked with Verify.
                if (!pbIsBCrypted)
                {
                    // Returns the first active user, as delivered by cAuth.GetActiveUsers, whose
                    // stored password string matches ordinally; no login filter is applied beyond
                    // what that call already does.
                    foreach (DataSetMylife.T_USERRow loUser in cAuth.GetActiveUsers(ptUserName).Where(loUser => loUser.PASSWORD.Equals(ptEnryptedPassword)))
                    {
                        return loUser;
                    }
                }
                else
                {
                    // Logins are matched case-insensitively via ToLower, so "Bob@x" and "bob@x"
                    // select the same row.
                    foreach (DataSetMylife.T_USERRow loUser in cAuth.GetActiveUsers(ptUserName).Where(loUser => loUser.LOGIN.ToLower().Equals(ptUserName.ToLower())))
                    {
                        // Only the first login match is verified: on a wrong password the method
                        // returns null at once and never tries any further matching rows.
                        if (BCrypt.Net.BCrypt.Verify(ptEnryptedPassword, loUser.PASSWORD))
                        {
                            return loUser;
                        }
                        return null;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                // Any failure, including Verify throwing on a stored value that is not a valid
                // BCrypt hash, is logged and turned into a failed login (null), never an
                // exception.
                aLogger.LogException(typeof(cUserController), ex, "");
                return null;
            }
        }

        /// <summary>
        /// Gives callers the stored salt, work factor, hash and method for a login, so they can
        /// prepare the password the same way before calling LogIn. Returns null when no active user
        /// matches or when the lookup throws.
        /// </summary>
        public static cEncryptedPassword GetUserPassword(string ptUserName)
        {
            cEncryptedPassword loEncrPassw = new cEncryptedPassword();

            try
            {
                // Same case-insensitive login match as the BCrypt branch of LogIn; the first match
                // wins.
                foreach (DataSetMylife.T_USERRow loUser in cAuth.GetActiveUsers(ptUserName).Where(loUser => loUser.LOGIN.ToLower().Equals(ptUserName.ToLower())))
                {
                    loEncrPassw.Salt = loUser.SALT;
                    loEncrPassw.WorkFactor = loUser.ROUNDS;
                    loEncrPassw.EncryptedPassword = loUser.PASSWORD;
                    loEncrPassw.Method = loUser.METHOD;

                    return loEncrPassw;
                }
                return null;
            }
            catch (Exception ex)
            {
                aLogger.LogException(typeof(cUserController), ex, "");
                return null;
            }
        }

        /// <summary>
        /// Function to get a list of all users (web.tool).
        /// </summary>
        /// <returns>List of users.</returns>
        public static List<cMylifeUser> GetAllUser()
        {
            // Reads every row of the user table with no filter, so the result grows with the whole
            // table.
            var loUserList = new List<cMylifeUser>();

            using (var loTabAdapter = new T_USERTableAdapter())
            {
                foreach (var loUser in loTabAdapter.GetData())
                {
                    var loNewUser = new cMylifeUser();
                    // new Guid throws FormatException if an ID column value is not a GUID string,
                    // which aborts the whole listing.
                    loNewUser.Id = new Guid(loUser.ID);
                    loNewUser.Email = loUser.EMAIL;
                    loNewUser.Username = loUser.LOGIN;
                    loNewUser.Password = loUser.PASSWORD;
                    loNewUser.Rounds = loUser.ROUNDS;
                    loNewUser.Salt = loUser.SALT;
                    loNewUser.Method = loUser.METHOD;
                    loNewUser.AcceptedPrivacy2018 = loUser.ACCEPTED_PRIVACY_2018;

                    // The nullable columns are copied only when set; otherwise BirthDate and
                    // Country keep whatever default cMylifeUser gives them.
                    if (!loUser.IsBIRTH_DATENull()) { loNewUser.BirthDate = loUser.BIRTH_DATE; }
                    loNewUser.Firstname = loUser.FIRST_NAME;
                    loNewUser.Lastname = loUser.LAST_NAME;

                    if (!loUser.IsCOUNTRYNull()) loNewUser.Country = loUser.COUNTRY;

                    // Enum casts from the numeric columns accept any value, so an unknown status
                    // or role id gives an unnamed enum value instead of failing.
                    loNewUser.Status = (eUserStatus)loUser.STATUS;
                    loNewUser.Role = (eUserRole)loUser.ROLE_ID;

                    loUserList.Add(loNewUser);
                }
            }
            return loUserList;
        }

        /// <summary>
        /// Returns the first row for the id, or null if the query yields none.
        /// </summary>
        public static DataSetMylife.T_USERRow GetUserById(string ptUserId)
        {
            DataSetMylife.T_USERRow loRequestedUser = null;
            using (var loTabAdapter = new T_USERTableAdapter())
            {
                foreach (var loUser in loTabAdapter.GetDataById(ptUserId))
                {
                    loRequestedUser = loUser;
                    break;
                }
            }
            return loRequestedUser;
        }

        public static string GetEmailById(string ptUserId)
        {
            string result;
            using (var loTabAdapter = new T_USERTableAdapter())
            {
                // The scalar query result is turned into a string with ToString.
                result = loTabAdapter.GetEmailById(ptUserId).ToString();
            }
            return result;
        }

        /// <summary>
        /// Maps the first row for the id into a cMylifeUser, or returns null. Unlike
        /// GetMylifeUserByEmail, this does not copy Salt, Rounds or Method.
        /// </summary>
        public static cMylifeUser GetMylifeUserById(Guid poId)
        {
            using (var loTabAdapter = new T_USERTableAdapter())
            {
                foreach (var loUser in loTabAdapter.GetDataById(poId.ToString()))
                {
                    var loMylifeUser = new cMylifeUser
                    {
                        Id = new Guid(loUser.ID),
                        Email = loUser.EMAIL,
                        Username = loUser.LOGIN,
                        Password = loUser.PASSWORD,
                        Firstname = loUser.FIRST_NAME,
                        Lastname = loUser.LAST_NAME,
                        Status = (eUserStatus)loUser.STATUS,
                        Role = (eUserRole)loUser.ROLE_ID,
                        AcceptedPrivacy2018 = loUser.ACCEPTED_PRIVACY_2018
                    };
                    if (!loUser.IsBIRTH_DATENull()) { loMylifeUser.BirthDate = loUser.BIRTH_DATE; }
                    if (!loUser.IsCOUNTRYNull()) { loMylifeUser.Country = loUser.COUNTRY; }
                    return loMylifeUser;
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the user by login (email) and then compares the stored password string with the
        /// given one exactly and case-sensitively. No BCrypt check is done here, so this only
        /// matches when the caller passes the stored value itself.
        /// </summary>
        public static cMylifeUser GetMylifeUserByCredentials(string ptEmail, string ptEncryptedPassword)
        {

            cMylifeUser loMylifeUser = GetMylifeUserByEmail(ptEmail);
            if (loMylifeUser == null) { return null; }
            if (loMylifeUser.Password.Equals(ptEncryptedPassword)) { return loMylifeUser; }
            return null;
        }

        /// <summary>
        /// Looks the user up with GetDataByLogin, so the email is matched against the login column.
        /// It is the only mapper in this class that also fills Salt, Rounds and Method.
        /// </summary>
        public static cMylifeUser GetMylifeUserByEmail(string ptEmail)
        {
            using (var loTabAdapter = new T_USERTableAdapter())
            {
                foreach (DataSetMylife.T_USERRow loUser in loTabAdapter.GetDataByLogin(ptEmail))
                {
                    var loMylifeUser = new cMylifeUser
                    {
                        Id = new Guid(loUser.ID),
                        Email = loUser.EMAIL,
                        Username = loUser.LOGIN,
                        Password = loUser.PASSWORD,
                        Firstname = loUser.FIRST_NAME,
                        Lastname = loUser.LAST_NAME,
                        Status = (eUserStatus)loUser.STATUS,
                        Role = (eUserRole)loUser.ROLE_ID,
                        AcceptedPrivacy2018 = loUser.ACCEPTED_PRIVACY_2018,
                        Salt = loUser.SALT,
                        Rounds = loUser.ROUNDS,
                        Method = loUser.METHOD
                    };
                    if (!loUser.IsBIRTH_DATENull()) { loMylifeUser.BirthDate = loUser.BIRTH_DATE; }
                    if (!loUser.IsCOUNTRYNull()) { loMylifeUser.Country = loUser.COUNTRY; }
                    return loMylifeUser;
                }
            }
            return null;
        }

        /// <summary>
        /// Function to validate user data.
        /// </summary>
        /// <param name="poUser">Users to validate.</param>
        public static void ValidateUserData(cMylifeUser poUser)
        {
            // Order matters: the emptiness and minimum-length checks run first, then trimming,
            // then length limits, and last the existence lookups, which reach the database and the
            // remote service. Example: password "ab" (2 < 3) throws cPasswordPolicyException
            // before anything is trimmed or looked up.
            if (String.IsNullOrWhiteSpace(poUser.Username)) { throw new cFieldValidationException("Err_FieldCanNotBeEmpty", new FaultCode("Err_FieldCanNotBeEmpty"), FIELD_NAME_USERNAME); }
            if (String.IsNullOrWhiteSpace(poUser.Password)) { throw new cFieldValidationException("Err_FieldCanNotBeEmpty", new FaultCode("Err_FieldCanNotBeEmpty"), FIELD_NAME_PASSWORD); }
            if (poUser.Password.Length < MIN_PASSWORD_LENGTH) { throw new cPasswordPolicyException("Err_PasswordNotAccordingToPolicy", new FaultCode("Err_PasswordNotAccordingToPolicy")); }

            // Username and Email are trimmed in place on the caller's object, so later length
            // checks, lookups and the eventual insert all see the trimmed values; the password is
            // left untouched.
            poUser.Username = poUser.Username.Trim();
            poUser.Email = poUser.Email.Trim();

            // Null or empty optional fields pass (see ValidateStringLength). Only non-empty values
            // over the limit fail, for example a 51-character first name against the limit of 50.
            if (!ValidateStringLength(poUser.Username, MAX_USERNAME_LENGTH)) { throw new cFieldValidationException("Err_FieldValueNotAllowed", new FaultCode("Err_FieldValueNotAllowed"), FIELD_NAME_USERNAME); }
            if (!ValidateStringLength(poUser.Password, MAX_PASSWORD_LENGTH)) { throw new cFieldValidationException("Err_FieldValueNotAllowed", new FaultCode("Err_FieldValueNotAllowed"), FIELD_NAME_PASSWORD); }
            if (!ValidateStringLength(poUser.Country, MAX_COUNTRY_LENGTH)) { throw new cFieldValidationException("Err_FieldValueNotAllowed", new FaultCode("Err_FieldValueNotAllowed"), FIELD_NAME_COUNTRY); }
            if (!ValidateStringLength(poUser.Firstname, MAX_FIRSTNAME_LENGTH)) { throw new cFieldValidationException("Err_FieldValueNotAllowed", new FaultCode("Err_FieldValueNotAllowed"), FIELD_NAME_FIRSTNAME); }
            if (!ValidateStringLength(poUser.Lastname, MAX_LASTNAME_LENGTH)) { throw new cFieldValidationException("Err_FieldValueNotAllowed", new FaultCode("Err_FieldValueNotAllowed"), FIELD_NAME_LASTNAME); }

            // Checked only when a country is given; " Xyz " is compared as "xyz".
            if (!String.IsNullOrEmpty(poUser.Country) && moDeniedCountries.Contains(poUser.Country.Trim().ToLower())) { throw new cCountryNotAcceptedException("Err_CountryNotAccepted", new FaultCode("Err_CountryNotAccepted")); }
            // The name is rejected if it exists either in the local table or, through the proxy,
            // in the remote store. Both throw the same exception, so callers cannot tell which
            // store held it.
            if (UserNameExists(poUser.Username)) { throw new cUsernameAlreadyExistsException("Err_LoginAlreadyExisting", new FaultCode("Err_LoginAlreadyExisting")); }
            if (GlobalUserNameExists(poUser.Username)) { throw new cUsernameAlreadyExistsException("Err_LoginAlreadyExisting", new FaultCode("Err_LoginAlreadyExisting")); }
        }

        /// <summary>
        /// Function to check whether a given string is not longer than a given length.
        /// </summary>
        /// <param name="ptValue">String to check.</param>
        /// <param name="piLength">Max length of the the string.</param>
        /// <returns>True if the given string has a lower or equal length than the given one. Otherwise false is returned.</returns>
        private static bool ValidateStringLength(string ptValue, int piLength)
        {
            // Treats null and empty as valid, because emptiness of required fields is checked
            // separately; otherwise a length equal to the limit passes.
            if (String.IsNullOrEmpty(ptValue)) { return true; }
            else { return (ptValue.Length <= piLength); }
        }

        /// <summary>
        /// Function to check whether a username is already in use.
        /// </summary>
        /// <param name="ptUsername">Username to check.</param>
        /// <returns><c>true</c> if the username is already in use. Otherwise <c>false</c>.</returns>
        public static bool UserNameExists(string ptUsername)
        {
            using (var loTabAdapter = new T_USERTableAdapter())
            {
                // LoginExists returns a count; any positive count means taken.
                return loTabAdapter.LoginExists(ptUsername) > 0;
            }
        }

        public static bool GlobalUserNameExists(string ptUsername)
        {
            // Asks the remote store through the proxy; a new proxy is created on every call.
            cUserLocationServiceProxy proxy = new cUserLocationServiceProxy();
            return proxy.CountrySelectorUserExists(ptUsername);
        }

        /// <summary>
        /// Function to check whether an email is already in use.
        /// </summary>
        /// <param name="ptEmail">Email to check.</param>
        /// <returns><c>true</c> if the email is already in use. Otherwise <c>false</c>.</returns>
        public static bool UserEmailExists(string ptEmail)
        {
            using (var loTabAdapter = new T_USERTableAdapter())
            {
                // Same count-based rule as UserNameExists, applied to the email column.
                return loTabAdapter.EmailExists(ptEmail) > 0;
            }
        }

        /// <summary>
        /// Function to insert a new user.
        /// </summary>
        /// <param name="poUser">User to insert.</param>
        public static void InsertNewUser(cMylifeUser poUser)
        {
            using (T_USERTableAdapter loTabAdapter = new T_USERTableAdapter())
            {
                // The local insert runs first; if it throws, the exception propagates and the
                // remote service is never contacted. Role is passed as decimal, matching the
                // adapter's parameter type.
                loTabAdapter.InsertNew(poUser.Id.ToString(), poUser.Username, poUser.Password, (decimal)poUser.Role, poUser.Firstname, poUser.Lastname, poUser.Email, poUser.Phone, poUser.BirthDate, poUser.Country, true, poUser.Salt, poUser.Rounds, poUser.Method);
            }

            cUserLocationServiceProxy proxy = new cUserLocationServiceProxy();
            Exception primaryException = null;

            var result = false;
            try
            {
                // A proxy exception is caught and kept, so that both a false result and a thrown
                // exception lead to the same rollback below.
                result = proxy.AddUser(poUser);
            }
            catch (Exception ex)
            {
                primaryException = ex;
            }

            if (!result)
            {
                // Compensating step: the just-inserted local row is deleted so the two stores stay
                // in step. The thrown exception wraps the proxy's exception, or has no inner
                // exception when AddUser merely returned false.
                using (T_USERTableAdapter loTabAdapter = new T_USERTableAdapter())
                {
                    loTabAdapter.DeleteById(poUser.Id.ToString());
                    throw new Exception("User creation failed.", primaryException);
                }
            }
        }

        /// <summary>
        /// Function to create a new token for a new user.
        /// </summary>
        /// <param name="poUser">The new user.</param>
        /// <returns>The token of the new user.</returns>
        public static string CreateNewUserConfirmation(cMylifeUser poUser, eConfirmationAction peAction, string ptNewEmailaddress)
        {
            // Fills 32 bytes from the cryptographic random generator; they feed both the hash
            // input and the number passed with it.
            byte[] loRandomBytes = new byte[32];
            using (var loRnd = new RNGCryptoServiceProvider())
            {
                loRnd.GetBytes(loRandomBytes);
            }
            // The first byte modulo 16 gives 0 to 15, and 0 is raised to 1, so the value passed on
            // is always 1 to 15. Example: byte 37 gives 5; byte 32 gives 0, which becomes 1.
            var liNmb = loRandomBytes[0] % 16;

            if (liNmb == 0) { liNmb = 1; }

            // The hash input joins the user id, that number, the current local time text and the
            // Base64 random bytes. The returned string is both stored and given back to the caller
            // as the token.
            var lsCrypted = cCryptHelper.CalculateXMd5Hash(poUser.Id.ToString() + liNmb.ToString() + DateTime.Now.ToString() + Convert.ToBase64String(loRandomBytes), liNmb);
            var loExpiration = DateTime.Now;
            // Expiry is local time plus 72 hours. The row also stores the action as an int, so the
            // same user can hold tokens for different actions.
            loExpiration = loExpiration.AddHours(TOKEN_EXPIRATION_HOURS);

            using (T_USER_CONFIRMATIONTableAdapter loTabAdapter = new T_USER_CONFIRMATIONTableAdapter())
            {
                loTabAdapter.InsertNew(poUser.Id.ToString(), lsCrypted, loExpiration, (int)peAction);
            }

            return lsCrypted;
        }

        /// <summary>
        /// Function to check whether a confirmation action already exists.
        /// </summary>
        /// <param name="ptToken">Token of the action.</param>
        /// <param name="peAction">Action to check for.</param>
        /// <returns><c>true</c> if the action already exists. Otherwise <c>false</c>.</returns>
        public static bool UserConfirmationExists(string ptToken, eConfirmationAction peAction)
        {
            using (var loTabAdapter = new T_USER_CONFIRMATIONTableAdapter())
            {
                // Returns true on the first row found; any matching row is enough.
                foreach (DataSetMylife.T_USER_CONFIRMATIONRow loConfirmation in loTabAdapter.GetDataByTokenAndAction(ptToken, (int)peAction))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Function to activate a user by confirmation token.
        /// </summary>
        /// <param name="ptToken">Token used to confirm the user activation.</param>
        /// <returns><c>true</c> if the activation was successful. Otherwise <c>false</c>.</returns>
        public static bool ActivateUserByToken(string ptToken)
        {
            using (var loTabAdapter = new T_USER_CONFIRMATIONTableAdapter())
            {
                // Only rows stored for the Activation action match, so a password-reset token
                // cannot activate an account.
                foreach (DataSetMylife.T_USER_CONFIRMATIONRow loConfirmation in loTabAdapter.GetDataByTokenAndAction(ptToken, (int)eConfirmationAction.Activation))
                {
                    ActivateUser(loConfirmation.USER_ID);
                    // The confirmation row is deleted after activation, which makes the token
                    // single-use; a second call with the same token returns false.
                    loTabAdapter.DeleteById(loConfirmation.ID);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Function to reset a user's password by confirmation token.
        /// </summary>
        /// <param name="ptToken">Token used to confirm the user password reset.</param>
        /// <param name="ptNewPassword">New encrypted password.</param>
        /// <returns><c>true</c> if the reset was successful. Otherwise <c>false</c>.</returns>
        public static bool ResetPassowordByToken(string ptToken, string ptNewPassword)
        {
            using (var loTabAdapter = new T_USER_CONFIRMATIONTableAdapter())
            {
                // Writes the new password and then deletes the confirmation row. The Set...ByToken
                // and GetRoundsByToken methods look up the same PasswordReset row, so they must
                // run before this call; afterwards they find nothing.
                foreach (DataSetMylife.T_USER_CONFIRMATIONRow loConfirmation in loTabAdapter.GetDataByTokenAndAction(ptToken, (int)eConfirmationAction.PasswordReset))
                {
                    UpdateUserPassword(new Guid(loConfirmation.USER_ID), ptNewPassword);
                    loTabAdapter.DeleteById(loConfirmation.ID);
                    return true;
                }
            }
            return false;
        }

        public static void SetSaltByToken(string ptToken, string ptSalt)
        {
            // Guid.Empty serves as the "no token found" marker; if the token is unknown, nothing
            // is updated and no error is raised.
            Guid liUserId = Guid.Empty;
            using (var loTabAdapter = new T_USER_CONFIRMATIONTableAdapter())
            {
                // If several rows match, the loop keeps the user id of the last one. The
                // confirmation row is not deleted here.
                foreach (DataSetMylife.T_USER_CONFIRMATIONRow loConfirmation in loTabAdapter.GetDataByTokenAndAction(ptToken, (int)eConfirmationAction.PasswordReset))
                {
                    liUserId = new Guid(loConfirmation.USER_ID);
                }
                if (!liUserId.Equals(Guid.Empty))
                {
                    UpdateUserSalt(liUserId, ptSalt);
                }
            }
        }

        public static void SetMethodByToken(string ptToken, string ptMethod)
        {
            Guid liUserId = Guid.Empty;
            using (var loTabAdapter = new T_USER_CONFIRMATIONTableAdapter())
            {
                // Same lookup and last-row-wins rule as SetSaltByToken, but updates the method
                // column.
                foreach (DataSetMylife.T_USER_CONFIRMATIONRow loConfirmation in loTabAdapter.GetDataByTokenAndAction(ptToken, (int)eConfirmationAction.PasswordReset))
                {
                    liUserId = new Guid(loConfirmation.USER_ID);
                }
                if (!liUserId.Equals(Guid.Empty))
                {
                    UpdateUserMethod(liUserId, ptMethod);
                }
            }
        }

        public static void SetRoundsByToken(string ptToken, int piRounds)
        {
            Guid liUserId = Guid.Empty;
            using (var loTabAdapter = new T_USER_CONFIRMATIONTableAdapter())
            {
                // Same lookup as SetSaltByToken; it stores the work factor for the user behind the
                // reset token.
                foreach (DataSetMylife.T_USER_CONFIRMATIONRow loConfirmation in loTabAdapter.GetDataByTokenAndAction(ptToken, (int)eConfirmationAction.PasswordReset))
                {
                    liUserId = new Guid(loConfirmation.USER_ID);
                }
                if (!liUserId.Equals(Guid.Empty))
                {
                    UpdateUserRounds(liUserId, piRounds);
                }
            }
        }

        /// <summary>
        /// Returns the stored rounds of the user behind a PasswordReset token. It returns 0 when
        /// the token is unknown or the user row is gone, so callers must not read 0 as a real work
        /// factor.
        /// </summary>
        public static int GetRoundsByToken(string ptToken)
        {
            Guid liUserId = Guid.Empty;
            using (var loTabAdapter = new T_USER_CONFIRMATIONTableAdapter())
            {
                foreach (DataSetMylife.T_USER_CONFIRMATIONRow loConfirmation in loTabAdapter.GetDataByTokenAndAction(ptToken, (int)eConfirmationAction.PasswordReset))
                {
                    liUserId = new Guid(loConfirmation.USER_ID);
                }
                if (!liUserId.Equals(Guid.Empty))
                {
                    using (var loTabAdapterUser = new T_USERTableAdapter())
                    {
                        foreach (var loUser in loTabAdapterUser.GetDataById(liUserId.ToString()))
                        {
                            return loUser.ROUNDS;
                        }
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Function to activate a user.
        /// </summary>
        /// <param name="ptUserId">ID of the user to activate.</param>
        public static void ActivateUser(string ptUserId)
        {
            using (var loTabAdapter = new T_USERTableAdapter())
            {
                // Leaves the actual status change to the adapter's ActivateUserById query; nothing
                // is returned, even when no row matches.
                loTabAdapter.ActivateUserById(ptUserId);
            }
        }

        /// <summary>
        /// Function to change the role of a user.
        /// </summary>
        /// <param name="poUserId">ID of the user which role should be changed.</param>
        /// <param name="piNewUserRole">ID of the new role.</param>
        public static void ChangeUserRole(Guid poUserId, int piNewUserRole)
        {
            using (T_USERTableAdapter loTabAdapter = new T_USERTableAdapter())
            {
                // Parameter order in the adapter call is value first, then id, as in all the
                // single-column updates below.
                loTabAdapter.UpdateUserRole(piNewUserRole, poUserId.ToString());
            }
        }

        /// <summary>
        /// Function to update the password of a user.
        /// </summary>
        /// <param name="poUserId">ID of the user which password should be updated.</param>
        /// <param name="ptNewPassoword">New encrypted password.</param>
        public static void UpdateUserPassword(Guid poUserId, string ptNewPassoword)
        {
            using (T_USERTableAdapter loTabAdapter = new T_USERTableAdapter())
            {
                // The value is stored as given; hashing is the caller's job.
                loTabAdapter.UpdatePassword(ptNewPassoword, poUserId.ToString());
            }
        }

        /// <summary>
        /// Function to update the password expire date of a user.
        /// </summary>
        /// <param name="poUserId">ID of the user which password expire date should be updated.</param>
        /// <param name="ptNewPassowordExpireDate">New password expire date.</param>
        public static void UpdateUserPasswordExpireDate(Guid poUserId, string ptNewPassowordExpireDate)
        {
            using (T_USERTableAdapter loTabAdapter = new T_USERTableAdapter())
            {
                // The expire date is passed as a string and left to the adapter query to convert.
                loTabAdapter.UpdatePasswordExpireDateById(ptNewPassowordExpireDate, poUserId.ToString());
            }
        }

        public static void UpdateUserSalt(Guid poUserId, string ptNewSalt)
        {
            using (T_USERTableAdapter loTabAdapter = new T_USERTableAdapter())
            {
                // Stores the salt as given. Together with UpdateUserRounds and UpdateUserMethod it
                // lets callers record how a stored password was produced.
                loTabAdapter.UpdateSalt(ptNewSalt, poUserId.ToString());
            }
        }

        public static void UpdateUserRounds(Guid poUserId, int piNewRounds)
        {
            using (T_USERTableAdapter loTabAdapter = new T_USERTableAdapter())
            {
                loTabAdapter.UpdateRounds(piNewRounds, poUserId.ToString());
            }
        }

        public static void UpdateUserMethod(Guid poUserId, string ptNewMethod)
        {
            using (T_USERTableAdapter loTabAdapter = new T_USERTableAdapter())
            {
                loTabAdapter.UpdateMethod(ptNewMethod, poUserId.ToString());
            }
        }

        /// <summary>
        /// Function to update a user's first name, last name and phone by user id
        /// </summary>
        /// <param name="poUserId"></param>
        /// <param name="ptFirstName"></param>
        /// <param name="ptLastName"></param>
        /// <param name="ptPhone"></param>
        public static void UpdateUserFields(Guid poUserId, string ptFirstName, string ptLastName, string ptPhone)
        {
            using (T_USERTableAdapter loTabAdapter = new T_USERTableAdapter())
            {
                // Updates first name, last name and phone in one statement. The values are not
                // checked against the length limits in ValidateUserData.
                loTabAdapter.UpdateNamesPhone(ptFirstName, ptLastName, ptPhone, poUserId.ToString());
            }
        }

        /// <summary>
        /// Function to update the country of a user.
        /// </summary>
        /// <param name="poUserId">ID of the user which country should be updated.</param>
        /// <param name="ptNewCountry">New country.</param>
        public static void UpdateUserCountry(Guid poUserId, string ptNewCountry)
        {
            using (T_USERTableAdapter loTabAdapter = new T_USERTableAdapter())
            {
                // The new country is not compared with the denied-country list here; only
                // ValidateUserData does that.
                loTabAdapter.UpdateCountry(ptNewCountry, poUserId.ToString());
            }
        }

        /// <summary>
        /// Function to get the id of the patient that is connected to a patient user.
        /// </summary>
        /// <param name="poUser">The patient user.</param>
        /// <returns>ID of the patient that is connected to that user.</returns>
        public static Guid GetPatientRoleUserPatientId(cMylifeUser poUser)
        {
            // Only users with the Patient role are looked up; any other role yields Guid.Empty
            // straight away.
            if (!poUser.Role.Equals(eUserRole.Patient)) { return Guid.Empty; }

            // Takes the first id returned by cAccessUserController.GetAccessUserPatientIds, or
            // Guid.Empty if the list is empty.
            List<Guid> loAccessablePatientIds = cAccessUserController.GetAccessUserPatientIds(poUser.Id).ToList();
            if (loAccessablePatientIds.Count > 0) { return loAccessablePatientIds.First(); }
            return Guid.Empty;
        }

        public static bool CountrySelectorUserExists(string ptUsername)
        {
            // Same remote lookup as GlobalUserNameExists, under another name.
            cUserLocationServiceProxy proxy = new cUserLocationServiceProxy();
            return proxy.CountrySelectorUserExists(ptUsername);
        }

        public static cCsUser GetCountrySelectorUser(string ptUsername)
        {
            cUserLocationServiceProxy proxy = new cUserLocationServiceProxy();
            // Makes two remote calls: an existence check first, then a fetch. Null comes back if
            // the user does not exist or the fetch returns empty text.
            if (!proxy.CountrySelectorUserExists(ptUsername)) { return null; }

            string jsonResult = proxy.GetUser(ptUsername);
            if (string.IsNullOrEmpty(jsonResult)) { return null; }
            else
            {
                // The JSON is mapped to cCsUser with Newtonsoft.Json.
                return JsonConvert.DeserializeObject<cCsUser>(jsonResult);
            }
        }

        public static cCsCountry GetCsCountryByCountryName(string ptCountryName)
        {
            cUserLocationServiceProxy proxy = new cUserLocationServiceProxy();
            // Null or empty JSON from the proxy yields null; anything else is mapped to cCsCountry
            // with Newtonsoft.Json.
            string jsonResult = proxy.GeCountryByName(ptCountryName);
            if (string.IsNullOrEmpty(jsonResult)) { return null; }
            else
            {
                return JsonConvert.DeserializeObject<cCsCountry>(jsonResult);
            }
        }

        public static string GetBaseServiceUrl(string ptUserName)
        {
            cUserLocationServiceProxy proxy = new cUserLocationServiceProxy();
            // Returns only the SoapServiceBaseUrl member of the server URLs the proxy reports for
            // the user.
            return proxy.GetUserServerUrls(ptUserName).SoapServiceBaseUrl;
        }

        public static int DeleteUser(Guid loUserId)
        {
            using (var loTabAdapter = new T_USERTableAdapter())
            {
                // The id goes in as a SQL parameter, not pasted into the command text.
                var loParameter = new System.Data.SqlClient.SqlParameter("@USER_ID", loUserId);
                string lsCommandText = $"exec sp_full_delete_user @USER_ID";
                var loConnection = loTabAdapter.Connection;
                // Borrows the adapter's connection and opens it by hand, because a plain
                // SqlCommand needs an open connection.
                loConnection.Open();
                using (var loSqlCommand = new System.Data.SqlClient.SqlCommand(lsCommandText, loConnection))
                {
                    loSqlCommand.Parameters.Add(loParameter);
                    // Returns the row count from ExecuteNonQuery as SQL Server reports it for the
                    // procedure; this is -1 when the procedure suppresses row counts.
                    return loSqlCommand.ExecuteNonQuery();
                }
            }
        }

        public static void ConfirmUser2018Terms(Guid poUserId)
        {
            using (T_USERTableAdapter loTabAdapter = new T_USERTableAdapter())
            {
                // Sets the privacy-acceptance flag to true; there is no call here to reset it to
                // false.
                loTabAdapter.UpdateUser2018Terms(true, poUserId.ToString());
            }
        }

        public static cUserConfirmation GetUserConfirmationByToken(string ptToken)
        {
            using (var loTabAdapter = new T_USER_CONFIRMATIONTableAdapter())
            {
                // Looks up by token alone, whatever the action, and maps the first row found.
                // Guid.Parse throws if USER_ID is not a valid GUID.
                foreach (var loConfirm in loTabAdapter.GetDataByToken(ptToken))
                {
                    return new cUserConfirmation
                    {
                        Action = loConfirm.ACTION,
                        Id = loConfirm.ID,
                        Token = loConfirm.TOKEN,
                        UserId = Guid.Parse(loConfirm.USER_ID)
                    };
                }
            }
            return null;
        }

        /// <summary>
        /// Moves the login to the new email for each EmailChange row matching the token and deletes
        /// each of those rows. The proxy then renames the remote login from the old email to the
        /// new one.
        /// </summary>
        public static bool ChangeLoginByToken(string ptToken, string ptOldEmail, string ptNewEmail)
        {
            try
            {
                bool lbConfirmed = false;
                using (var loTabAdapter = new T_USER_CONFIRMATIONTableAdapter())
                {
                    foreach (DataSetMylife.T_USER_CONFIRMATIONRow loConfirmation in loTabAdapter.GetDataByTokenAndAction(ptToken, (int)eConfirmationAction.EmailChange))
                    {
                        ChangeLogin(loConfirmation.USER_ID, ptNewEmail);
                        loTabAdapter.DeleteById(loConfirmation.ID);
                        lbConfirmed = true;
                    }
                }
                // Without a matching token neither store is touched.
                if (!lbConfirmed) { return false; }
                //2018-10-25: MyLife BMS1 decommission -- all clients with this email address should also modify the login -- start -- 
                cUserLocationServiceProxy proxy = new cUserLocationServiceProxy();
                // Runs after the local change and row deletion. If it throws, the error is logged
                // and false returned, but the local login has already changed.
                proxy.UpdateLoginByUsername(ptOldEmail, ptNewEmail);
                //2018-10-25: MyLife BMS1 decommission -- all clients with this email address should also modify the login -- end -- 
                return true;
            }
            catch (Exception ex)
            {
                // Any failure in either store is logged and reported as false, not rethrown.
                aLogger.LogException(typeof(cUserController), ex, "");
                return false;
            }
        }

        public static void ChangeLogin(string ptUserId, string ptNewEmail)
        {
            using (var loTabAdapter = new T_USERTableAdapter())
            {
                // Changes only the login column; the email columns are left to the adapter's other
                // update queries.
                loTabAdapter.UpdateLoginById(ptNewEmail, ptUserId);
            }
        }

        public static void SetNewEmail(string ptUserId, string ptNewEmail)
        {
            using (var loTabAdapter = new T_USERTableAdapter())
            {
                // Stores the pending address in the NEW_EMAIL column, which
                // ChangeLoginAndSetNewEmailToNullByToken later reads.
                loTabAdapter.UpdateNewEmail(ptNewEmail, ptUserId);
            }
        }

        /// <summary>
        /// Unlike ChangeLoginByToken, the new address comes from the user's stored NEW_EMAIL, not
        /// from the caller.
        /// </summary>
        public static bool ChangeLoginAndSetNewEmailToNullByToken(string ptToken)
        {
            try
            {
                using (var loTabAdapter = new T_USER_CONFIRMATIONTableAdapter())
                {
                    foreach (DataSetMylife.T_USER_CONFIRMATIONRow loConfirmation in loTabAdapter.GetDataByTokenAndAction(ptToken, (int)eConfirmationAction.EmailChange))
                    {
                        // A token whose user is missing or has no pending NEW_EMAIL is skipped and
                        // left in place, and the method ends up returning false.
                        var loUser = GetUserById(loConfirmation.USER_ID);
                        if (loUser != null && !loUser.IsNEW_EMAILNull())
                        {
                            // Moves NEW_EMAIL into the login and email and clears NEW_EMAIL in one
                            // adapter call, then deletes the confirmation so the token cannot be
                            // reused.
                            ChangeLoginAndSetNewEmailToNull(loUser.ID.ToString(), loUser.NEW_EMAIL);
                            loTabAdapter.DeleteById(loConfirmation.ID);

                            //2018-10-25: MyLife BMS1 decommission -- all clients with this email address should also modify the login -- start -- 
                            cUserLocationServiceProxy proxy = new cUserLocationServiceProxy();
                            // loUser was read before the update, so EMAIL still holds the old
                            // address here and the remote login is renamed from old to new.
                            proxy.UpdateLoginByUsername(loUser.EMAIL, loUser.NEW_EMAIL);
                            //2018-10-25: MyLife BMS1 decommission -- all clients with this email address should also modify the login -- end -- 

                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and reported as false. Local changes already made before the
                // failure stay in place.
                aLogger.LogException(typeof(cUserController), ex, "");
                return false;
            }
            return false;
        }

        public static void ChangeLoginAndSetNewEmailToNull(string ptUserId, string ptNewEmail)
        {
            using (var loTabAdapter = new T_USERTableAdapter())
            {
                // A single adapter call sets the new login and email and clears NEW_EMAIL for the
                // user id.
                loTabAdapter.UpdateLoginEmailAndSetNewEmailToNullById(ptNewEmail, ptUserId);
            }
        }

        public static DataSetMylife.T_USERDataTable CheckIfEmailExists(string ptEmailToCheck)
        {
            using (var loTabAdapter = new T_USERTableAdapter())
            {
                // Returns the matching rows rather than a flag, so callers decide based on the row
                // count.
                return loTabAdapter.CheckIfEmailExists(ptEmailToCheck);
            }
        }

        public static bool IsCorrectPassowrd(string ptPlainTextPassword, string ptEncryptedPassword)
        {
            // Checks a plain-text password against a stored BCrypt hash; the salt and work factor
            // are read from the hash string itself.
            return BCrypt.Net.BCrypt.Verify(ptPlainTextPassword, ptEncryptedPassword);
        }
    }
}
