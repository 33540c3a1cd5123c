/*
 * User-to-patient mapping with a decimal id, access level, mapping state and the Guid of the
 * inviting patient.
 */
using Valrolin.mylife.Core.Common;
using System;

namespace Valrolin.mylife.WebService.Data.Models
{
    public class cUserPatientMapping
    {
        public decimal Id { get; set; }
        public Guid UserId { get; set; }
        public Guid PatientId { get; set; }
        public eUserAccess Access { get; set; }
        public eUserPatientMappingState State { get; set; }
        public Guid InvitingPatientId { get; set; }
    }   
}
