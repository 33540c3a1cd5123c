/*
 * Reads and writes authentication tokens and user-to-patient mappings through the typed
 * DataSetMylife table adapters. Every adapter is created and disposed within a single call, so no
 * state is shared between calls. AddAuth issues tokens. The CheckAuthToken overloads accept a
 * token only when its row's ACTIVE flag is set; two of them read that row through TryGetAuthRow.
 * CheckAuthTokenAndPatientId and GetAccess link a token's user to patients through the mapping
 * table, which the insert and delete methods maintain. Ids are stored as strings, so Guids are
 * converted with ToString on the way in and parsed on the way out.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.WebService.Data
{
    public class cAuth
    {
        /// <summary>
        /// Total number of insert attempts AddAuth makes before the last SqlException is passed to
        /// the caller.
        /// </summary>
        private const int AUTH_RETRY_MAX = 10;

        public static DataSetMylife.T_USERDataTable GetActiveUsers(string ptLogin)
        {
            using (var loAdapter = new DataSetMylifeTableAdapters.T_USERTableAdapter())
            {
                var loReturnValue = loAdapter.GetActiveUsersByLogin(ptLogin);
                return loReturnValue;
            }
        }

        /// <summary>
        /// Returns a random GUID as the token text after storing it with the user and version id.
        /// Only a SqlException causes a retry, and each retry uses a fresh GUID; any other
        /// exception propagates at once.
        /// </summary>
        public static string AddAuth(string ptUser, int piVersionId)
        {
            using (var loAdapter = new DataSetMylifeTableAdapters.T_AUTHTableAdapter())
            {
                int liCounter = 0;
                while (true)
                {
                    try
                    {
                        var loToken = Guid.NewGuid();
                        string lsAuthToken = loToken.ToString();
                        loAdapter.InsertQuery(ptUser, lsAuthToken, piVersionId);
                        return lsAuthToken;
                    }
                    catch (SqlException)
                    {
                        // The counter reaches 1 on the first failure, and the tenth failure brings
                        // it to 10 and rethrows, so at most ten inserts are tried.
                        if (++liCounter >= AUTH_RETRY_MAX)
                        {
                            throw;
                        }
                    }
                }
            }
        }

        public static int DeactivateAuthToken(string ptAuthToken)
        {
            using (var loAdapter = new DataSetMylifeTableAdapters.T_AUTHTableAdapter())
            {
                return loAdapter.DeactivateAuthTokenQuery(ptAuthToken);
            }
        }

        /// <summary>
        /// A token passes only if a row exists and its ACTIVE flag is true, because TryGetAuthRow
        /// does not check ACTIVE.
        /// </summary>
        public static bool CheckAuthToken(string ptAuthToken)
        {
            return cAuth.TryGetAuthRow(ptAuthToken, out DataSetMylife.T_AUTHRow loRow) && loRow.ACTIVE;
        }

        public static bool CheckAuthTokenAndPatientId(string ptAuthToken, Guid ptPatient)
        {
            if (cAuth.TryGetAuthRow(ptAuthToken, out DataSetMylife.T_AUTHRow loRow) && loRow.ACTIVE)
            {
                // Guid.Parse throws a FormatException on text that is not a GUID, while the
                // overload below uses TryParse. The scan stops at the first mapping whose patient
                // matches.
                foreach (var loUserPatientMap in cAuth.GetActiveUserPatientMapping(Guid.Parse(loRow.USER_ID)))
                {
                    if (Guid.Parse(loUserPatientMap.PATIENT_ID) == ptPatient)
                    {
                        return true;
                    }

                }
            }
            return false;
        }

        /// <summary>
        /// TryParse runs before the ACTIVE check, so for an inactive row poUserId still holds the
        /// user id even though the result is false. An unparsable USER_ID leaves it as Guid.Empty.
        /// </summary>
        public static bool CheckAuthToken(string ptAuthToken, out Guid poUserId)
        {
            if (cAuth.TryGetAuthRow(ptAuthToken, out DataSetMylife.T_AUTHRow loRow))
            {
                return Guid.TryParse(loRow.USER_ID, out poUserId) && loRow.ACTIVE;
            }

            poUserId = Guid.Empty;
            return false;
        }


        /// <summary>
        /// Reads platform and version by column name from the first row of a separate query. They
        /// are filled even when the result is false; with no row they are 0 and null.
        /// </summary>
        public static bool CheckAuthToken(string ptAuthToken, out Guid poUserId, out int piPlatform, out string ptVersion)
        {
            using (var loAdapter = new DataSetMylifeTableAdapters.T_AUTHTableAdapter())
            {
                foreach (var loRow in loAdapter.GetAuthAndVersionByAuthtoken(ptAuthToken))
                {
                    piPlatform = (int)loRow["PLATFORM_ID"];
                    ptVersion = (string)loRow["VERSION"];

                    return Guid.TryParse(loRow.USER_ID, out poUserId) && loRow.ACTIVE;
                }
            }

            piPlatform = default;
            ptVersion = default;
            poUserId = Guid.Empty;
            return false;
        }

        /// <summary>
        /// Hands back the first row the token query yields, without checking ACTIVE. poRow is null
        /// when the query yields nothing.
        /// </summary>
        public static Boolean TryGetAuthRow(string ptAuthToken, out DataSetMylife.T_AUTHRow poRow)
        {
            using (var loAdapter = new DataSetMylifeTableAdapters.T_AUTHTableAdapter())
            {
                foreach (var loRow in loAdapter.GetDataByAuthToken(ptAuthToken))
                {
                    poRow = loRow;
                    return true;
                }
            }

            poRow = null;
            return false;
        }


        /// <summary>
        /// Returns the ACCESS value stored on the active mapping, or eNone when no active mapping
        /// exists.
        /// </summary>
        public static eUserAccess GetAccess(Guid poUserId, Guid poPatientId)
        {
            // The helper takes the patient id first, the reverse of this method's parameter order.
            if (cAuth.TryGetActiveUserPatientMapping(poPatientId, poUserId, out DataSetMylife.T_USER_PATIENT_MAPPINGRow loRow))
            {
                // The stored number is cast straight to the enum, so a value that matches no
                // member comes back as that raw number.
                return (eUserAccess)loRow.ACCESS;
            }

            return eUserAccess.eNone;
        }


        public static Boolean TryGetActiveUserPatientMapping(Guid poPatientId, Guid poUserId, out DataSetMylife.T_USER_PATIENT_MAPPINGRow poRow)
        {
            using (var loAdapter = new DataSetMylifeTableAdapters.T_USER_PATIENT_MAPPINGTableAdapter())
            {
                foreach (var loRow in loAdapter.GetDataByUserAndPatient_Active(poUserId.ToString(), poPatientId.ToString()))
                {
                    poRow = loRow;
                    return true;
                }
            }

            poRow = null;
            return false;
        }

        /// <summary>
        /// Returns true only when no row for the pair exists beforehand and the insert reports
        /// exactly one affected row. A duplicate that is inserted between the check and the insert
        /// is rejected by the unique index and also yields false.
        /// </summary>
        public static bool TryAddUserPatientMapping(Guid poUserId, Guid poPatientId, eUserAccess peUserAccess, eUserPatientMappingState peUserPatientMappingState, Guid poInvitingPatient = default(Guid))
        {
            try
            {
                using (var loAdapter = new DataSetMylifeTableAdapters.T_USER_PATIENT_MAPPINGTableAdapter())
                {
                    var lsUserId = poUserId.ToString();
                    var lsPatientId = poPatientId.ToString();
                    short liAccess = (short)peUserAccess;
                    short liState = (short)peUserPatientMappingState;

                    if (loAdapter.GetDataByUserIdAndPatientId(lsUserId, lsPatientId).Any())
                    {
                        return false;
                    }

                    return loAdapter.InsertNew(lsUserId, lsPatientId, liAccess, liState, poInvitingPatient.ToString()) == 1;
                }
            }
            catch (SqlException ex)
            {
                // if the exception not contained value constraint for the unique constraint
                // we cannot handle the exception
                if (ex.Errors.Cast<SqlError>().Any(loErr => loErr.Number == 2601) == false)
                {
                    throw;
                }

                // Reached only for SQL Server error 2601, the duplicate-key error, meaning the
                // pair already exists.
                return false;
            }
        }

        public static DataSetMylife.T_USER_PATIENT_MAPPINGDataTable GetActiveUserPatientMapping(Guid poUserId)
        {
            using (var loAdapter = new DataSetMylifeTableAdapters.T_USER_PATIENT_MAPPINGTableAdapter())
            {
                var loReturnValue = loAdapter.GetDataByUserId_Active(poUserId.ToString());
                return loReturnValue;
            }
        }

        /// <summary>
        /// Skips the duplicate pre-check and always inserts with ACTIVE state, recording the
        /// patient itself as the inviting patient. Any SqlException, including a duplicate,
        /// propagates.
        /// </summary>
        public static int InsertActiveUserPatientMapping(Guid poPatientId, Guid poUserId, eUserAccess peUserAccess)
        {
            using (var loAdapter = new DataSetMylifeTableAdapters.T_USER_PATIENT_MAPPINGTableAdapter())
            {
                var liDoctor = (short)peUserAccess;
                var liActive = (short)eUserPatientMappingState.ACTIVE;
                var lsInvitingPatient = poPatientId.ToString();
                var liReturmValue = loAdapter.InsertNew(poUserId.ToString(), poPatientId.ToString(), liDoctor, liActive, lsInvitingPatient);
                return liReturmValue;
            }
        }


        public static int DeleteUserPatientMapping(Guid poPatientId, Guid poUserId)
        {
            using (var loAdapter = new DataSetMylifeTableAdapters.T_USER_PATIENT_MAPPINGTableAdapter())
            {
                var liReturmValue = loAdapter.DeleteByPatientAndUser(poPatientId.ToString(), poUserId.ToString());
                return liReturmValue;
            }
        }

        /// <summary>
        /// Walks the untyped Rows collection, so the first row is cast to T_USERRow. poRow is null
        /// when GetDataById yields nothing.
        /// </summary>
        public static Boolean TryGetUserById(Guid poUserId, out DataSetMylife.T_USERRow poRow)
        {
            using (var loAdapter = new DataSetMylifeTableAdapters.T_USERTableAdapter())
            {
                foreach (var loRow in loAdapter.GetDataById(poUserId.ToString()).Rows)
                {
                    poRow = (DataSetMylife.T_USERRow)loRow;
                    return true;
                }

                poRow = null;
                return false;
            }
        }
    }
}
