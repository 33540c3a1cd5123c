/*
 * Links a user to a patient by their Guids, with separate read and write access flags.
 */
using System;

namespace Valrolin.mylife.WebService.Data.Entities
{
    public class cT_USER_PATIENT_MAPPING
    {
        public Guid UserId { get; set; }
        public Guid PatientId { get; set; }
        public bool ReadAccess { get; set; }
        public bool WriteAcces { get; set; }
    }
}
