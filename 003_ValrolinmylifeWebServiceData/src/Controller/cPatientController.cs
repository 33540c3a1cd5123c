using System;
using System.Collections.Generic;
using System.Linq;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.WebService.Data.Models;

namespace Valrolin.mylife.WebService.Data.Controller
{
    /// <summary>
    /// Static data-access methods over the typed DataSet adapters; ids are stored as strings, so
    /// each Guid is passed with ToString and read back with Guid.Parse or new Guid.
    /// </summary>
    public static class cPatientController
    {
        /// <summary>
        /// Gets all the users with which the specified patient is shared.
        /// </summary>
        /// <param name="poPatientId">The patient's id.</param>
        /// <returns>The list of users with which the specified patient is shared.</returns>
        public static IEnumerable<cMylifeAccessUser> GetSharedPatientUsers(Guid poPatientId)
        {
            var mylifeAccessUsers = new List<cMylifeAccessUser>();

            using (var adapter = new DataSetMylifeTableAdapters.T_USER_PATIENT_MAPPINGTableAdapter())
            {
                var mappings = adapter.GetSharedPatientUsers(poPatientId.ToString());
                foreach (DataSetMylife.T_USER_PATIENT_MAPPINGRow row in mappings)
                {
                    // A mapping whose user cannot be loaded is skipped, so the result can hold
                    // fewer entries than the mapping rows.
                    var userRow = cUserController.GetUserById(row.USER_ID);

                    if (userRow != null)
                    {
                        var user = new cMylifeAccessUser(userRow)
                        {
                            Id = row.ID,
                            PatientId = Guid.Parse(row.PATIENT_ID),
                            Access = (Core.Common.eUserAccess)row.ACCESS,
                            State = (Core.Common.eUserPatientMappingState)row.STATE,
                            InvitingPatientId = Guid.Parse(row.INVITING_PATIENT_ID)
                        };

                        mylifeAccessUsers.Add(user);
                    }
                }
            }

            return mylifeAccessUsers;
        }

        /// <summary>
        /// Gets the dictionary of all patient user mappings for the specified user.
        /// </summary>
        /// <param name="poUserId">The user id.</param>
        /// <returns>The dictionary of patient user mappings for the specified user.</returns>
        public static Dictionary<Guid, cUserPatientMapping> GetPatientUserMappingsByUserId(Guid poUserId)
        {
            using (var adapter = new DataSetMylifeTableAdapters.T_USER_PATIENT_MAPPINGTableAdapter())
            {
                // If several mappings exist for one patient, only the first row returned is kept;
                // without the GroupBy, ToDictionary would throw on the duplicate key. A PATIENT_ID
                // or INVITING_PATIENT_ID that is not a valid Guid makes Guid.Parse throw.
                return adapter.GetUserPatientMappingByUserId(poUserId.ToString())
                    .Select(
                        x =>
                        new cUserPatientMapping
                        {
                            Id = x.ID,
                            PatientId = Guid.Parse(x.PATIENT_ID),
                            Access = (Core.Common.eUserAccess)x.ACCESS,
                            State = (Core.Common.eUserPatientMappingState)x.STATE,
                            InvitingPatientId = Guid.Parse(x.INVITING_PATIENT_ID)
                        })
                    .GroupBy(
                        x => x.PatientId)
                    .Select(x => x.First())
                    .ToDictionary(
                        x => x.PatientId);
            }
        }

        /// <summary>
        /// Get patient data from patient row.
        /// </summary>
        /// <param name="poPatientRow">The DataSet patient row.</param>
        /// <returns>The cMylifePatient object.</returns>
        private static cMylifePatient GetMylifePatient(DataSetMylife.T_PATIENTRow poPatientRow)
        {
            // Null name columns become empty strings, a null birth date becomes DateTime.MinValue
            // and a null owner becomes Guid.Empty, so callers never see null for these fields.
            var patient = new cMylifePatient
            {
                Id = new Guid(poPatientRow.ID),
                Firstname = poPatientRow.IsFIRST_NAMENull() ? string.Empty : poPatientRow.FIRST_NAME,
                Lastname = poPatientRow.IsLAST_NAMENull() ? string.Empty : poPatientRow.LAST_NAME,
                BirthDate = poPatientRow.IsBIRTH_DATENull() ? default(DateTime) : poPatientRow.BIRTH_DATE,
                OwnerId = poPatientRow.IsOWNER_IDNull() ? Guid.Empty : new Guid(poPatientRow.OWNER_ID)
            };

            return patient;
        }

        /// <summary>
        /// Gets the list of all patients.
        /// </summary>
        /// <returns>The list of patients.</returns>
        public static IEnumerable<cMylifePatient> GetPatientList()
        {
            var patients = new List<cMylifePatient>();

            using (var patientAdapter = new DataSetMylifeTableAdapters.T_PATIENTTableAdapter())
            {
                // Any failure while reading is logged and the patients read so far are returned,
                // so an error can look like a shorter list.
                try
                {
                    foreach (var row in patientAdapter.GetData())
                    {
                        patients.Add(GetMylifePatient(row));
                    }
                }
                catch (Exception ex)
                {
                    aLogger.LogException(typeof(cPatientController), ex, "");
                }
            }

            return patients;
        }

        /// <summary>
        /// Gets the list of patients who have an access user patient mapping with the specified user.
        /// </summary>
        /// <param name="poUserId">The user id.</param>
        /// <returns>The list of patients who have a mapping with the specified user.</returns>
        public static IEnumerable<cMylifePatient> GetPatientList(Guid poUserId)
        {
            using (var loAdapter = new DataSetMylifeTableAdapters.T_PATIENTTableAdapter())
            {
                // The query runs lazily inside the using block; the adapter is disposed when this
                // method returns, before the caller enumerates the result.
                return cAuth.GetActiveUserPatientMapping(poUserId)
                    .Where(loMapping => loMapping.ACCESS == 2) //only select access patients
                    .SelectMany(loMapping => loAdapter.GetPatientById(loMapping.PATIENT_ID),
                        (loMapping, loRow) => GetMylifePatient(loRow));
            }
        }

        /// <summary>
        /// Gets the list of patient who have an owner user id.
        /// </summary>
        /// <param name="poUSerId">The user id.</param>
        /// <returns>The list of owner patients.</returns>
        public static IEnumerable<cMylifePatient> GetOwnerPatientsList(Guid poUSerId)
        {
            // Loads every patient and filters in memory; a patient with no owner has OwnerId
            // Guid.Empty, so passing Guid.Empty returns all unowned patients.
            return GetPatientList().Where(x => x.OwnerId.Equals(poUSerId)).ToList();
        }

        /// <summary>
        /// Gets the list of patient ids who have a mapping for the specified user.
        /// </summary>
        /// <param name="poUSerId">The user id.</param>
        /// <returns>The list of patient ids for which the specified has a usere patient mapping.</returns>
        public static List<Guid> GetMappingPatientsList(Guid poUSerId)
        {
            // A mapping is kept when either Access or State is non-zero; only mappings with both
            // at zero are dropped.
            return GetPatientUserMappingsByUserId(poUSerId).Values
                .AsEnumerable()
                .Where(x => x.Access != 0 || x.State != 0)
                .Select(y => y.PatientId).ToList();
        }

        /// <summary>
        /// Gets the patient by a patient id.
        /// </summary>
        /// <param name="poId">The patient id.</param>
        /// <returns>The patient with the specified id.</returns>
        public static cMylifePatient GetPatientById(Guid poId)
        {
            using (var patientAdapter = new DataSetMylifeTableAdapters.T_PATIENTTableAdapter())
            {
                // Only the first matching row is used; null is returned when no patient has this
                // id.
                foreach (var row in patientAdapter.GetPatientById(poId.ToString()))
                {
                    return GetMylifePatient(row);
                }
            }

            return null;
        }

        /// <summary>
        /// Adds a new patient to the database.
        /// </summary>
        /// <param name="poPatient">The patient to add.</param>
        /// <param name="ptEmail">The owners email or empty.</param>
        public static void AddNewPatient(cMylifePatient poPatient, string ptEmail)
        {
            using (var patientAdapter = new DataSetMylifeTableAdapters.T_PATIENTTableAdapter())
            {
                // OwnerId is stored as its string form, so an unowned patient is saved as the
                // all-zero Guid text rather than a database null.
                var loRecordCount = patientAdapter.Insert(
                    poPatient.Id.ToString(),
                    poPatient.Firstname,
                    poPatient.Lastname,
                    poPatient.BirthDate,
                    poPatient.OwnerId.ToString());

                // Pending invitations are resolved only when the insert reported at least one
                // affected row.
                if (loRecordCount > 0)
                {
                    cAccessUserController.ResolvePendingInvitation(poPatient.Id, ptEmail);
                }
            }
        }

        /// <summary>
        /// Updates a patient in the database.
        /// </summary>
        /// <param name="poPatient">The patient to update.</param>
        public static void UpdatePatient(cMylifePatient poPatient)
        {
            cSync.UpdatePatient(
                poPatient.Id,
                poPatient.Firstname,
                poPatient.Lastname,
                poPatient.BirthDate);
        }

        /// <summary>
        /// Checks if the specified user is the owner of the specified patient.
        /// </summary>
        /// <param name="poUserId">The id of the user.</param>
        /// <param name="poPatientId">The id of the patient.</param>
        /// <returns>True if the specified user is the owner of the specified patient; otherwise false.</returns>
        public static bool IsUserPatientOwner(Guid poUserId, Guid poPatientId)
        {
            using (var patientAdapter = new DataSetMylifeTableAdapters.T_PATIENTTableAdapter())
            {
                var data = patientAdapter.GetDataByIdAndOwnerId(poPatientId.ToString(), poUserId.ToString());

                // Ownership holds when at least one row matches both the patient id and the owner
                // id.
                if (data.Count > 0)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Checks if the specified user has access to the specified patient.
        /// </summary>
        /// <param name="poUserId">The user id of the specified user.</param>
        /// <param name="poPatientId">The patient id of the specified patient.</param>
        /// <returns>True if the specified user has access to the specified patient; otherwise false.</returns>
        public static bool IsAccessable(Guid poUserId, Guid poPatientId)
        {
            try
            {
                // The lookup uses the first mapping per patient, as built by
                // GetPatientUserMappingsByUserId.
                var mylifeUserPatientMapping = GetPatientUserMappingsByUserId(poUserId);

                cUserPatientMapping mapping = null;
                if (mylifeUserPatientMapping.ContainsKey(poPatientId))
                {
                    mapping = mylifeUserPatientMapping[poPatientId];
                }

                // With no mapping for the patient, mapping is null and this line throws; the catch
                // below then logs it and returns false.
                return mapping.Access != 0;
            }
            catch (Exception ex)
            {
                aLogger.LogException(typeof(cPatientController), ex, "");

                return false;
            }
        }

        /// <summary>
        /// Deactivates the specified user's mapping to the specified patient.
        /// </summary>
        /// <param name="poUserId">The id of the specified user.</param>
        /// <param name="poPatientId">The id of the specified patient</param>
        public static void DeactivateUserPatient(Guid poUserId, Guid poPatientId)
        {
            using (var patientUserMapAdapter = new DataSetMylifeTableAdapters.T_USER_PATIENT_MAPPINGTableAdapter())
            {
                try
                {
                    // Any exception here is logged and rethrown, so the caller can tell
                    // whether the mapping was deactivated.
                    patientUserMapAdapter.DeactivatePatient(poUserId.ToString(), poPatientId.ToString());
                }
                catch (Exception ex)
                {
                    // Unable to deactivate.
                    aLogger.LogException(typeof(cPatientController), ex, "");
                    throw;
                }
            }
        }

        /// <summary>
        /// Removes the specified user's mapping to the specified patient.
        /// </summary>
        /// <param name="poUserId">Id of the specified user.</param>
        /// <param name="poPatientId">Id of the specified patient.</param>
        public static void RemoveUserPatient(Guid poUserId, Guid poPatientId)
        {
            using (var patientUserMapAdapter = new DataSetMylifeTableAdapters.T_USER_PATIENT_MAPPINGTableAdapter())
            {
                try
                {
                    // Errors are logged and rethrown, so the caller can tell whether the
                    // delete failed.
                    patientUserMapAdapter.DeleteByPatientAndUser(poPatientId.ToString(), poUserId.ToString());
                }
                catch (Exception ex)
                {
                    aLogger.LogException(typeof(cPatientController), ex, "");
                    throw;
                }
            }
        }

        /// <summary>
        /// Return whether a patient user consent exists.
        /// </summary>
        /// <param name="poUserId">What user?</param>
        /// <param name="poPatientId">What patient?</param>
        /// <returns>true/false boolean value</returns>
        public static bool UserPatientConsentExists(Guid poUserId, Guid poPatientId)
        {
            using (var loAdapter = new DataSetMylifeTableAdapters.T_PATIENT_CONSENTTableAdapter())
            {
                // A null count from the query is treated as zero, so a missing result means no
                // consent.
                if (loAdapter.UserPatientConsentExists(poUserId.ToString(), poPatientId.ToString()).GetValueOrDefault(0) > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Adds a user patient consent and returns the record count.
        /// </summary>
        /// <param name="poUserId">What user?</param>
        /// <param name="poPatientId">What Patient?</param>
        /// <param name="poCreated">When was record created in backend DB?</param>
        /// <returns>Record Count</returns>
        public static int AddUserPatientConsent(Guid poUserId, Guid poPatientId, DateTime poCreated)
        {
            using (var loAdapter = new DataSetMylifeTableAdapters.T_PATIENT_CONSENTTableAdapter())
            {
                // Returns the adapter's insert result, which is the affected row count passed back
                // to the caller.
                return loAdapter.Insert(poUserId.ToString(), poPatientId.ToString(), poCreated);
            }
        }

    }
}
