/*
 * Creates, updates, deletes and reads patient rows, creating one patient table adapter per call.
 * InsertPatient tries the caller's suggested id first and switches to fresh random ids while the
 * insert throws. After a successful insert it passes the patient id and e-mail to
 * cAccessUserController to resolve a pending invitation. The owner lookups build on TryGetPatient.
 */
using System;
using Valrolin.mylife.WebService.Data.Controller;

namespace Valrolin.mylife.WebService.Data
{
    public class cSync
    {
        public static Guid InsertPatient(Guid poSuggestedOnlineId, String ptFirstName, String ptLastName,
            DateTime? pdtBirthDate, Guid poOwnerId, string ptEmail)
        {
            using (var loAdapter = new DataSetMylifeTableAdapters.T_PATIENTTableAdapter())
            {
                int liCounter = 0;
                Guid loPatientId = poSuggestedOnlineId;
                while (true)
                {
                    // This flag is reset for each attempt and marks that the row is in. A later
                    // exception from ResolvePendingInvitation then fails the filter below and
                    // propagates, instead of triggering another insert under a new id.
                    bool lbInserted = false;
                    try
                    {
                        if (loAdapter.Insert(loPatientId.ToString(), ptFirstName, ptLastName, pdtBirthDate,
                            poOwnerId.ToString()) > 0)
                        {
                            lbInserted = true;
                            cAccessUserController.ResolvePendingInvitation(loPatientId, ptEmail);
                        }

                        // Also reached when Insert reports zero rows. In that case the id is
                        // returned without resolving the invitation.
                        return loPatientId;
                    }
                    catch when (!lbInserted)
                    {
                        // Any exception from the insert counts as a failed attempt; after the tenth failure the
                        // last exception is rethrown instead of retrying.
                        if (++liCounter >= 10)
                        {
                            throw;
                        }
                    }
                    // Only the first attempt uses the suggested id; every retry uses a new random
                    // Guid.
                    loPatientId = Guid.NewGuid();
                }
            }
        }

        public static int UpdatePatient(Guid poId, String ptFirstName, String ptLastName, DateTime? pdtBirthDate)
        {
            using (var loAdapter = new DataSetMylifeTableAdapters.T_PATIENTTableAdapter())
            {
                return loAdapter.UpdateNameAndBirthDate(ptFirstName, ptLastName, pdtBirthDate, poId.ToString());
            }
        }

        public static int DeletePatient(Guid poId)
        {
            using (var loAdapter = new DataSetMylifeTableAdapters.T_PATIENTTableAdapter())
            {
                return loAdapter.DeletePatient(poId.ToString());
            }
        }

        public static Boolean TryGetPatient(Guid poPatientId, out DataSetMylife.T_PATIENTRow poRow)
        {
            using (var loAdapter = new DataSetMylifeTableAdapters.T_PATIENTTableAdapter())
            {
                foreach (var loRow in loAdapter.GetPatientById(poPatientId.ToString()))
                {
                    poRow = loRow;
                    return true;
                }
            }

            poRow = null;
            return false;
        }


        /// <summary>
        /// Fails with Guid.Empty when the patient is missing or its OWNER_ID is not GUID text.
        /// </summary>
        public static Boolean TryGetOwnerId(Guid poPatientId, out Guid poOwnerId)
        {
            if (cSync.TryGetPatient(poPatientId, out DataSetMylife.T_PATIENTRow loPatient) &&
                Guid.TryParse(loPatient.OWNER_ID, out poOwnerId))
            {
                return true;
            }

            poOwnerId = Guid.Empty;
            return false;
        }


        /// <summary>
        /// Ignores the success flag, so a missing patient and an unparsable owner both yield
        /// Guid.Empty.
        /// </summary>
        public static Guid GetOwnerId(Guid poPatientId)
        {
            cSync.TryGetOwnerId(poPatientId, out Guid loOwner);
            return loOwner;
        }
    }
}
