/*
 * Wraps parameterized SQL for each mylife table in one adapter class per table. Every query goes
 * through aTableAdapter: CreateCommand binds the arguments by position as @p0, @p1 and so on, Fill
 * loads rows into a new typed table from DataSetMylife, and Run opens the connection for a single
 * Execute or Scalar call unless it is open already. Each adapter holds its own lazily created
 * connection, released by Dispose, which is why callers such as cAccessUserController wrap an
 * adapter in using.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.WebService.Data.Properties;
using static Valrolin.mylife.WebService.Data.DataSetMylife;

namespace Valrolin.mylife.WebService.Data.DataSetMylifeTableAdapters
{
    /// <summary>
    /// Runs a table's queries on the connection named by the MylifeConnectionString setting; the
    /// values go in as the parameters @p0, @p1, ... in the order given.
    /// </summary>
    public abstract class aTableAdapter : Component
    {
        private SqlConnection moConnection;

        /// <summary>
        /// Created on first use and kept for the adapter's lifetime, so all queries of one adapter
        /// run on the same SqlConnection.
        /// </summary>
        internal SqlConnection Connection => moConnection ?? (moConnection = new SqlConnection(Settings.Default.MylifeConnectionString));

        /// <summary>
        /// A new table on each call, so one call's rows never mix with another's.
        /// </summary>
        protected TTable Fill<TTable>(string ptSql, params object[] paValues) where TTable : DataTable, new()
        {
            var loTable = new TTable();
            using (var loAdapter = new SqlDataAdapter(CreateCommand(ptSql, paValues)))
            {
                // SqlDataAdapter.Fill opens a closed connection itself and closes it again
                // afterwards, which is why Fill does not go through Run; result columns the row
                // class does not declare are added to the table.
                loAdapter.Fill(loTable);
            }
            return loTable;
        }

        /// <summary>
        /// Returns the number of rows affected, so for example DeleteById gives 0 when no row has
        /// the id.
        /// </summary>
        protected int Execute(string ptSql, params object[] paValues) => Run(ptSql, paValues, loCommand => loCommand.ExecuteNonQuery());

        /// <summary>
        /// The first column of the first row, or null when the query returns no rows.
        /// </summary>
        protected object Scalar(string ptSql, params object[] paValues) => Run(ptSql, paValues, loCommand => loCommand.ExecuteScalar());

        protected int? Count(string ptSql, params object[] paValues)
        {
            var loValue = Scalar(ptSql, paValues);
            // Null for a missing row or an SQL NULL, otherwise the value as int; a COUNT(*) always
            // returns one row, so the count queries here give 0, not null, when nothing matches.
            return loValue == null || loValue is DBNull ? (int?)null : Convert.ToInt32(loValue);
        }

        private T Run<T>(string ptSql, object[] paValues, Func<SqlCommand, T> poRun)
        {
            // Records whether this call opened the connection, so it closes it only then; a
            // connection opened by the caller stays open across several calls, and the finally
            // block closes it even when the command throws.
            bool lbOpen = Connection.State != ConnectionState.Open;
            if (lbOpen)
            {
                Connection.Open();
            }
            try
            {
                using (var loCommand = CreateCommand(ptSql, paValues))
                {
                    return poRun(loCommand);
                }
            }
            finally
            {
                if (lbOpen)
                {
                    Connection.Close();
                }
            }
        }

        private SqlCommand CreateCommand(string ptSql, object[] paValues)
        {
            var loCommand = new SqlCommand(ptSql, Connection);
            for (int liIndex = 0; liIndex < paValues.Length; liIndex++)
            {
                // Names follow argument order, so the SQL must use @p0 for the first value; a C#
                // null becomes DBNull.Value because a parameter whose Value is null is sent as not
                // supplied instead of as SQL NULL.
                loCommand.Parameters.Add(new SqlParameter("@p" + liIndex, paValues[liIndex] ?? DBNull.Value));
            }
            return loCommand;
        }

        /// <summary>
        /// Disposes the connection only if it was ever created.
        /// </summary>
        protected override void Dispose(bool pbDisposing)
        {
            if (pbDisposing)
            {
                moConnection?.Dispose();
            }
            base.Dispose(pbDisposing);
        }
    }

    public class T_SETTINGSTableAdapter : aTableAdapter
    {
        /// <summary>
        /// The as cast gives null both when no row has the key and when VALUE is NULL.
        /// </summary>
        public string GetSettingScalar(string ptKey) => Scalar("SELECT VALUE FROM T_SETTINGS WHERE SETTINGS_KEY = @p0", ptKey) as string;
        public T_SETTINGSDataTable GetDataBySettingsKey(string ptKey) => Fill<T_SETTINGSDataTable>("SELECT * FROM T_SETTINGS WHERE SETTINGS_KEY = @p0", ptKey);
    }

    /// <summary>
    /// STATUS is 0 until the account is confirmed, then 1.
    /// </summary>
    public class T_USERTableAdapter : aTableAdapter
    {
        private const int STATUS_INACTIVE = 0;
        private const int STATUS_ACTIVE = 1;

        public T_USERDataTable GetData() => Fill<T_USERDataTable>("SELECT * FROM T_USER");
        public T_USERDataTable GetDataById(string ptId) => Fill<T_USERDataTable>("SELECT * FROM T_USER WHERE ID = @p0", ptId);
        public T_USERDataTable GetDataByLogin(string ptLogin) => Fill<T_USERDataTable>("SELECT * FROM T_USER WHERE LOGIN = @p0", ptLogin);
        /// <summary>
        /// Accounts written by InsertNew have STATUS_INACTIVE and are not returned here until
        /// ActivateUserById sets STATUS_ACTIVE.
        /// </summary>
        public T_USERDataTable GetActiveUsersByLogin(string ptLogin) => Fill<T_USERDataTable>("SELECT * FROM T_USER WHERE LOGIN = @p0 AND STATUS = @p1", ptLogin, STATUS_ACTIVE);
        public T_USERDataTable CheckIfEmailExists(string ptEmail) => Fill<T_USERDataTable>("SELECT * FROM T_USER WHERE EMAIL = @p0", ptEmail);
        public object GetEmailById(string ptId) => Scalar("SELECT EMAIL FROM T_USER WHERE ID = @p0", ptId);
        /// <summary>
        /// The number of rows with this login; 0 means it is free.
        /// </summary>
        public int? LoginExists(string ptLogin) => Count("SELECT COUNT(*) FROM T_USER WHERE LOGIN = @p0", ptLogin);
        public int? EmailExists(string ptEmail) => Count("SELECT COUNT(*) FROM T_USER WHERE EMAIL = @p0", ptEmail);

        public int InsertNew(string ptId, string ptLogin, string ptPassword, decimal pdRoleId, string ptFirstName, string ptLastName, string ptEmail,
            string ptPhone, DateTime pdtBirthDate, string ptCountry, bool pbAcceptedPrivacy2018, string ptSalt, int piRounds, string ptMethod)
        {
            // Fifteen values are bound as @p0 to @p14 in column order, the last being the fixed
            // STATUS_INACTIVE.
            return Execute("INSERT INTO T_USER (ID, LOGIN, PASSWORD, ROLE_ID, FIRST_NAME, LAST_NAME, EMAIL, PHONE, BIRTH_DATE, COUNTRY, ACCEPTED_PRIVACY_2018, SALT, ROUNDS, METHOD, STATUS) " +
                "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14)",
                ptId, ptLogin, ptPassword, pdRoleId, ptFirstName, ptLastName, ptEmail, ptPhone, pdtBirthDate, ptCountry, pbAcceptedPrivacy2018, ptSalt, piRounds, ptMethod, STATUS_INACTIVE);
        }

        public int DeleteById(string ptId) => Execute("DELETE FROM T_USER WHERE ID = @p0", ptId);
        public int ActivateUserById(string ptId) => Execute("UPDATE T_USER SET STATUS = @p0 WHERE ID = @p1", STATUS_ACTIVE, ptId);
        public int UpdateUserRole(decimal pdRoleId, string ptId) => Execute("UPDATE T_USER SET ROLE_ID = @p0 WHERE ID = @p1", pdRoleId, ptId);
        public int UpdatePassword(string ptPassword, string ptId) => Execute("UPDATE T_USER SET PASSWORD = @p0 WHERE ID = @p1", ptPassword, ptId);
        public int UpdatePasswordExpireDateById(string ptExpireDate, string ptId) => Execute("UPDATE T_USER SET PASSWORD_EXPIRE_DATE = @p0 WHERE ID = @p1", ptExpireDate, ptId);
        public int UpdateSalt(string ptSalt, string ptId) => Execute("UPDATE T_USER SET SALT = @p0 WHERE ID = @p1", ptSalt, ptId);
        public int UpdateRounds(int piRounds, string ptId) => Execute("UPDATE T_USER SET ROUNDS = @p0 WHERE ID = @p1", piRounds, ptId);
        public int UpdateMethod(string ptMethod, string ptId) => Execute("UPDATE T_USER SET METHOD = @p0 WHERE ID = @p1", ptMethod, ptId);
        public int UpdateNamesPhone(string ptFirstName, string ptLastName, string ptPhone, string ptId) => Execute("UPDATE T_USER SET FIRST_NAME = @p0, LAST_NAME = @p1, PHONE = @p2 WHERE ID = @p3", ptFirstName, ptLastName, ptPhone, ptId);
        public int UpdateCountry(string ptCountry, string ptId) => Execute("UPDATE T_USER SET COUNTRY = @p0 WHERE ID = @p1", ptCountry, ptId);
        public int UpdateUser2018Terms(bool pbAccepted, string ptId) => Execute("UPDATE T_USER SET ACCEPTED_PRIVACY_2018 = @p0 WHERE ID = @p1", pbAccepted, ptId);
        public int UpdateLoginById(string ptLogin, string ptId) => Execute("UPDATE T_USER SET LOGIN = @p0 WHERE ID = @p1", ptLogin, ptId);
        public int UpdateNewEmail(string ptNewEmail, string ptId) => Execute("UPDATE T_USER SET NEW_EMAIL = @p0 WHERE ID = @p1", ptNewEmail, ptId);
        public int UpdateLoginEmailAndSetNewEmailToNullById(string ptEmail, string ptId) => Execute("UPDATE T_USER SET LOGIN = @p0, EMAIL = @p0, NEW_EMAIL = NULL WHERE ID = @p1", ptEmail, ptId);
    }

    public class T_AUTHTableAdapter : aTableAdapter
    {
        public T_AUTHDataTable GetDataByAuthToken(string ptToken) => Fill<T_AUTHDataTable>("SELECT * FROM T_AUTH WHERE AUTH_TOKEN = @p0", ptToken);

        /// <summary>
        /// The auth rows with the PLATFORM_ID and VERSION of the version the token was issued to.
        /// </summary>
        public T_AUTHDataTable GetAuthAndVersionByAuthtoken(string ptToken) =>
            Fill<T_AUTHDataTable>("SELECT A.*, V.PLATFORM_ID, V.VERSION FROM T_AUTH A JOIN T_VERSION V ON V.ID = A.VERSION_ID WHERE A.AUTH_TOKEN = @p0", ptToken);

        /// <summary>
        /// New tokens are always stored as active; DeactivateAuthTokenQuery sets ACTIVE to false
        /// and keeps the row, so the token can still be looked up.
        /// </summary>
        public int InsertQuery(string ptUserId, string ptToken, int piVersionId) =>
            Execute("INSERT INTO T_AUTH (USER_ID, AUTH_TOKEN, VERSION_ID, ACTIVE) VALUES (@p0, @p1, @p2, @p3)", ptUserId, ptToken, piVersionId, true);

        public int DeactivateAuthTokenQuery(string ptToken) => Execute("UPDATE T_AUTH SET ACTIVE = @p0 WHERE AUTH_TOKEN = @p1", false, ptToken);
    }

    public class T_PATIENTTableAdapter : aTableAdapter
    {
        public T_PATIENTDataTable GetData() => Fill<T_PATIENTDataTable>("SELECT * FROM T_PATIENT");
        public T_PATIENTDataTable GetPatientById(string ptId) => Fill<T_PATIENTDataTable>("SELECT * FROM T_PATIENT WHERE ID = @p0", ptId);
        public T_PATIENTDataTable GetDataByIdAndOwnerId(string ptId, string ptOwnerId) => Fill<T_PATIENTDataTable>("SELECT * FROM T_PATIENT WHERE ID = @p0 AND OWNER_ID = @p1", ptId, ptOwnerId);

        /// <summary>
        /// A null birth date goes in as DBNull, giving an SQL NULL BIRTH_DATE.
        /// </summary>
        public int Insert(string ptId, string ptFirstName, string ptLastName, DateTime? pdtBirthDate, string ptOwnerId) =>
            Execute("INSERT INTO T_PATIENT (ID, FIRST_NAME, LAST_NAME, BIRTH_DATE, OWNER_ID) VALUES (@p0, @p1, @p2, @p3, @p4)", ptId, ptFirstName, ptLastName, pdtBirthDate, ptOwnerId);

        public int UpdateNameAndBirthDate(string ptFirstName, string ptLastName, DateTime? pdtBirthDate, string ptId) =>
            Execute("UPDATE T_PATIENT SET FIRST_NAME = @p0, LAST_NAME = @p1, BIRTH_DATE = @p2 WHERE ID = @p3", ptFirstName, ptLastName, pdtBirthDate, ptId);

        public int DeletePatient(string ptId) => Execute("DELETE FROM T_PATIENT WHERE ID = @p0", ptId);
    }

    /// <summary>
    /// The _Active queries take only mappings in the state eUserPatientMappingState.ACTIVE.
    /// </summary>
    public class T_USER_PATIENT_MAPPINGTableAdapter : aTableAdapter
    {
        /// <summary>
        /// Cast once from the enum so the _Active queries compare STATE with the stored short
        /// value.
        /// </summary>
        private static readonly short ACTIVE = (short)eUserPatientMappingState.ACTIVE;

        public T_USER_PATIENT_MAPPINGDataTable GetSharedPatientUsers(string ptPatientId) => Fill<T_USER_PATIENT_MAPPINGDataTable>("SELECT * FROM T_USER_PATIENT_MAPPING WHERE PATIENT_ID = @p0", ptPatientId);
        public T_USER_PATIENT_MAPPINGDataTable GetUserPatientMappingByUserId(string ptUserId) => Fill<T_USER_PATIENT_MAPPINGDataTable>("SELECT * FROM T_USER_PATIENT_MAPPING WHERE USER_ID = @p0", ptUserId);
        public T_USER_PATIENT_MAPPINGDataTable GetDataByUserIdAndPatientId(string ptUserId, string ptPatientId) =>
            Fill<T_USER_PATIENT_MAPPINGDataTable>("SELECT * FROM T_USER_PATIENT_MAPPING WHERE USER_ID = @p0 AND PATIENT_ID = @p1", ptUserId, ptPatientId);
        public T_USER_PATIENT_MAPPINGDataTable GetDataByUserAndPatient_Active(string ptUserId, string ptPatientId) =>
            Fill<T_USER_PATIENT_MAPPINGDataTable>("SELECT * FROM T_USER_PATIENT_MAPPING WHERE USER_ID = @p0 AND PATIENT_ID = @p1 AND STATE = @p2", ptUserId, ptPatientId, ACTIVE);
        public T_USER_PATIENT_MAPPINGDataTable GetDataByUserId_Active(string ptUserId) =>
            Fill<T_USER_PATIENT_MAPPINGDataTable>("SELECT * FROM T_USER_PATIENT_MAPPING WHERE USER_ID = @p0 AND STATE = @p1", ptUserId, ACTIVE);

        public int InsertNew(string ptUserId, string ptPatientId, short piAccess, short piState, string ptInvitingPatientId) =>
            Execute("INSERT INTO T_USER_PATIENT_MAPPING (USER_ID, PATIENT_ID, ACCESS, STATE, INVITING_PATIENT_ID) VALUES (@p0, @p1, @p2, @p3, @p4)", ptUserId, ptPatientId, piAccess, piState, ptInvitingPatientId);

        /// <summary>
        /// Removes the mapping row itself, unlike DeactivatePatient, which keeps the row.
        /// </summary>
        public int DeleteByPatientAndUser(string ptPatientId, string ptUserId) => Execute("DELETE FROM T_USER_PATIENT_MAPPING WHERE PATIENT_ID = @p0 AND USER_ID = @p1", ptPatientId, ptUserId);

        /// <summary>
        /// Leaves the mapping with no access and no state (STATE 0), as GetMappingPatientsList drops it.
        /// </summary>
        public int DeactivatePatient(string ptUserId, string ptPatientId) =>
            Execute("UPDATE T_USER_PATIENT_MAPPING SET ACCESS = @p0, STATE = @p1 WHERE USER_ID = @p2 AND PATIENT_ID = @p3", (short)eUserAccess.eNone, (short)0, ptUserId, ptPatientId);
    }

    public class T_USER_CONFIRMATIONTableAdapter : aTableAdapter
    {
        public T_USER_CONFIRMATIONDataTable GetDataByToken(string ptToken) =>
            Fill<T_USER_CONFIRMATIONDataTable>("SELECT * FROM T_USER_CONFIRMATION WHERE TOKEN = @p0", ptToken);
        /// <summary>
        /// The token matches only with its own ACTION, so a token issued for one action value does
        /// not match another.
        /// </summary>
        public T_USER_CONFIRMATIONDataTable GetDataByTokenAndAction(string ptToken, int piAction) =>
            Fill<T_USER_CONFIRMATIONDataTable>("SELECT * FROM T_USER_CONFIRMATION WHERE TOKEN = @p0 AND ACTION = @p1", ptToken, piAction);

        /// <summary>
        /// None of the queries here filter on EXPIRATION.
        /// </summary>
        public int InsertNew(string ptUserId, string ptToken, DateTime pdtExpiration, int piAction) =>
            Execute("INSERT INTO T_USER_CONFIRMATION (USER_ID, TOKEN, EXPIRATION, ACTION) VALUES (@p0, @p1, @p2, @p3)", ptUserId, ptToken, pdtExpiration, piAction);

        public int DeleteById(decimal pdId) => Execute("DELETE FROM T_USER_CONFIRMATION WHERE ID = @p0", pdId);
    }

    /// <summary>
    /// Invitations a user sent to an e-mail address that had no patient yet.
    /// </summary>
    public class T_USER_PENDING_INVITATIONTableAdapter : aTableAdapter
    {
        /// <summary>
        /// Returns every invitation for the address; ResolvePendingInvitation maps and deletes them
        /// one row at a time.
        /// </summary>
        public T_USER_PENDING_INVITATIONDataTable GetDataByEmail(string ptEmail) => Fill<T_USER_PENDING_INVITATIONDataTable>("SELECT * FROM T_USER_PENDING_INVITATION WHERE EMAIL = @p0", ptEmail);
        public int DeleteById(decimal pdId) => Execute("DELETE FROM T_USER_PENDING_INVITATION WHERE ID = @p0", pdId);
    }

    public class T_PATIENT_CONSENTTableAdapter : aTableAdapter
    {
        /// <summary>
        /// 0 when no consent row exists for this user and patient.
        /// </summary>
        public int? UserPatientConsentExists(string ptUserId, string ptPatientId) => Count("SELECT COUNT(*) FROM T_PATIENT_CONSENT WHERE USER_ID = @p0 AND PATIENT_ID = @p1", ptUserId, ptPatientId);
        public int Insert(string ptUserId, string ptPatientId, DateTime pdtCreated) => Execute("INSERT INTO T_PATIENT_CONSENT (USER_ID, PATIENT_ID, CREATED) VALUES (@p0, @p1, @p2)", ptUserId, ptPatientId, pdtCreated);
    }

    public class T_SUPPORT_SEQUENCETableAdapter : aTableAdapter
    {
        /// <summary>
        /// Returns the id of the new row.
        /// </summary>
        public object InsertSequence(DateTime pdtTimestamp, string ptParams, string ptLogFilename, string ptSettingsFilename) =>
            Scalar("INSERT INTO T_SUPPORT_SEQUENCE (TIMESTAMP, PARAMS, LOG_FILENAME, SETTINGS_FILENAME) VALUES (@p0, @p1, @p2, @p3); SELECT SCOPE_IDENTITY()", pdtTimestamp, ptParams, ptLogFilename, ptSettingsFilename);

        /// <summary>
        /// SCOPE_IDENTITY returns numeric, so the object InsertSequence gives back is a decimal and
        /// must be converted to int before being passed as piId.
        /// </summary>
        public int UpdateFileNames(string ptLogFilename, string ptSettingsFilename, int piId) =>
            Execute("UPDATE T_SUPPORT_SEQUENCE SET LOG_FILENAME = @p0, SETTINGS_FILENAME = @p1 WHERE ID = @p2", ptLogFilename, ptSettingsFilename, piId);
    }

    public class T_VERSIONTableAdapter : aTableAdapter
    {
        /// <summary>
        /// An empty table when that exact version string is not registered for the platform.
        /// </summary>
        public T_VERSIONDataTable GetDataByPlatformAndVersion(int piPlatformId, string ptVersion) => Fill<T_VERSIONDataTable>("SELECT * FROM T_VERSION WHERE PLATFORM_ID = @p0 AND VERSION = @p1", piPlatformId, ptVersion);

        /// <summary>
        /// The versions of the platform entered after the given one (all of them when it is unknown).
        /// </summary>
        public T_VERSIONDataTable GetNewerVersions(int piPlatformId, string ptVersion) =>
            Fill<T_VERSIONDataTable>("SELECT * FROM T_VERSION WHERE PLATFORM_ID = @p0 AND ID > ISNULL((SELECT MAX(ID) FROM T_VERSION WHERE PLATFORM_ID = @p0 AND VERSION = @p1), 0)", piPlatformId, ptVersion);
    }

    public class T_VERSION_INFOTableAdapter : aTableAdapter
    {
        /// <summary>
        /// The info in the language asked for first, then in the default language.
        /// </summary>
        public T_VERSION_INFODataTable GetDataByVersionAndLanguage(int piVersionId, string ptLanguage, string ptDefaultLanguage) =>
            Fill<T_VERSION_INFODataTable>("SELECT * FROM T_VERSION_INFO WHERE VERSION_ID = @p0 AND LANGUAGE IN (@p1, @p2) ORDER BY CASE WHEN LANGUAGE = @p1 THEN 0 ELSE 1 END", piVersionId, ptLanguage, ptDefaultLanguage);
    }

    public class T_PLATFORMTableAdapter : aTableAdapter
    {
        /// <summary>
        /// The table is over cRow, so its columns are whatever T_PLATFORM holds.
        /// </summary>
        public T_PLATFORMDataTable GetDataById(int piId) => Fill<T_PLATFORMDataTable>("SELECT * FROM T_PLATFORM WHERE ID = @p0", piId);
    }

    public class T_DISTRIBUTORTableAdapter : aTableAdapter
    {
        /// <summary>
        /// The comparison is strict: a row edited exactly at pdtNewerThan is not returned, so
        /// passing the latest LAST_EDIT_TIMESTAMP already held fetches only later edits.
        /// </summary>
        public T_DISTRIBUTORDataTable GetDataNewerThan(DateTime pdtNewerThan) => Fill<T_DISTRIBUTORDataTable>("SELECT * FROM T_DISTRIBUTOR WHERE LAST_EDIT_TIMESTAMP > @p0", pdtNewerThan);
    }

    public class T_FEATURE_COUNTRYTableAdapter : aTableAdapter
    {
        /// <summary>
        /// Same strict LAST_EDIT_TIMESTAMP filter as the distributors.
        /// </summary>
        public T_FEATURE_COUNTRYDataTable GetDataNewerThan(DateTime pdtNewerThan) => Fill<T_FEATURE_COUNTRYDataTable>("SELECT * FROM T_FEATURE_COUNTRY WHERE LAST_EDIT_TIMESTAMP > @p0", pdtNewerThan);
    }

    public class T_G6_COMPATIBLE_COUNTRYTableAdapter : aTableAdapter
    {
        /// <summary>
        /// Same strict LAST_EDIT_TIMESTAMP filter as the distributors.
        /// </summary>
        public T_G6_COMPATIBLE_COUNTRYDataTable GetDataNewerThan(DateTime pdtNewerThan) => Fill<T_G6_COMPATIBLE_COUNTRYDataTable>("SELECT * FROM T_G6_COMPATIBLE_COUNTRY WHERE LAST_EDIT_TIMESTAMP > @p0", pdtNewerThan);
    }

    public class T_G6_COMPATIBLE_DEVICETableAdapter : aTableAdapter
    {
        /// <summary>
        /// Same strict LAST_EDIT_TIMESTAMP filter as the distributors.
        /// </summary>
        public T_G6_COMPATIBLE_DEVICEDataTable GetDataNewerThan(DateTime pdtNewerThan) => Fill<T_G6_COMPATIBLE_DEVICEDataTable>("SELECT * FROM T_G6_COMPATIBLE_DEVICE WHERE LAST_EDIT_TIMESTAMP > @p0", pdtNewerThan);
    }
}
