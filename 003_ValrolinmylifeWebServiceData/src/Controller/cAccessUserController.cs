using System;
using System.Collections.Generic;
using System.Linq;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.WebService.Data.Controller
{
    /// <summary>
    /// The users granted access to patients.
    /// </summary>
    public static class cAccessUserController
    {
        /// <summary>
        /// Ids of the patients the user has an active mapping to.
        /// </summary>
        public static IEnumerable<Guid> GetAccessUserPatientIds(Guid poUserId)
        {
            return cAuth.GetActiveUserPatientMapping(poUserId).Select(loMapping => Guid.Parse(loMapping.PATIENT_ID)).ToList();
        }

        /// <summary>
        /// Turns the invitations sent to the e-mail address into mappings of the inviting users to
        /// the new patient, and removes them.
        /// </summary>
        public static void ResolvePendingInvitation(Guid poPatientId, string ptEmail)
        {
            if (string.IsNullOrWhiteSpace(ptEmail))
            {
                return;
            }

            using (var loAdapter = new DataSetMylifeTableAdapters.T_USER_PENDING_INVITATIONTableAdapter())
            {
                foreach (var loInvitation in loAdapter.GetDataByEmail(ptEmail))
                {
                    cAuth.TryAddUserPatientMapping(Guid.Parse(loInvitation.USER_ID), poPatientId, eUserAccess.eRead, eUserPatientMappingState.ACTIVE, Guid.Parse(loInvitation.INVITING_PATIENT_ID));
                    loAdapter.DeleteById(loInvitation.ID);
                }
            }
        }
    }
}
