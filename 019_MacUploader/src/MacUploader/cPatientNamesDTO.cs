using System.Runtime.Serialization;
using System;

namespace MacUploader
{
    /// <summary>
    /// Patient entry from the service with decrypted names and the devices assigned to it.
    /// </summary>
    public class cPatientNamesDTO : cDataTransferObjectBase
    {
        /// <summary>
        /// Patientenkennung
        /// </summary>
        [DataMember(Name = "PatientId")]
        public Guid PatientId { get; set; }


        /// <summary>
        /// Userkennung
        /// </summary>
        [DataMember(Name = "UserId")]
        public Guid UserId { get; set; }

   
        /// <summary>
        /// Vorname (entschlüsselt)
        /// </summary>
        [DataMember(Name = "FirstName")]
        public string FirstName { get; set; }

         /// <summary>
        /// Familienname (entschlüsselt)
        /// </summary>
        [DataMember(Name = "LastName")]
        public string LastName { get; set; }

        /// <summary>
        /// assoziierte Geräte
        /// </summary>
        [DataMember(Name = "Devices")]
        public cDeviceDTO[] Devices { get; set; }
      }
}
