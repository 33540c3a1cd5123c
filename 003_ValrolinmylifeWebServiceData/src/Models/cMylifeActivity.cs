/*
 * Activity record keyed by a decimal id that ties a user and a patient to a timestamp and activity
 * type, with the patient's contact details, physician, device and diabetes data; date of birth is
 * an optional NodaTime LocalDate.
 */
using NodaTime;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.WebService.Data.Models
{
    public class cMylifeActivity
    {
        public decimal ActivityId { get; set; }
        public System.Guid UserId { get; set; }
        public System.Guid PatientId { get; set; }
        public System.DateTime ActivityTimestamp { get; set; }
        public LocalDate? DateOfBirth { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public eGender Gender { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string NameOfPhysician { get; set; }
        public string DeviceAndSN { get; set; }
        public eDiabetesType DiabetesType { get; set; }
        public eDiabetesTherapyType Therapy { get; set; }
        public eActivities ActivityType { get; set; }        
    }
}
