/*
 * Extends the patient DTO from the _1_5 namespace with an array of devices and a field-by-field
 * equality check that also compares the devices, profile and therapy through their own
 * ObjectsAreEqual methods.
 */
namespace Valrolin.mylife.Data.Entities
{
    /// <summary>
    /// Data transfer object for a patient object.
    /// </summary>
    public class cPatientDTO : Valrolin.mylife.Data.Entities._1_5.cPatientDTO
    {
        /// <summary>
        /// This is the backing store for Devices, and it stays null until a caller sets it.
        /// </summary>
        private cDeviceDTO[] maDevices;

        /// <summary>
        /// Compare two <see cref="cPatientDTO"/> objects.
        /// </summary>
        /// <param name="poPatient1"><see cref="cPatientDTO"/> object to compare.</param>
        /// <param name="poPatient2"><see cref="cPatientDTO"/> object to compare.</param>
        /// <returns>True, if the two values are equal, otherwise false.</returns>
        public static bool ObjectsAreEqual(cPatientDTO poPatient1, cPatientDTO poPatient2)
        {
            // The same reference, or both null, ends the check at once as equal.
            if (poPatient1 == poPatient2)
            {
                return true;
            }
            if ((poPatient1 == null) || (poPatient2 == null))
            {
                return false;
            }

            // Nested objects are checked first through their own type's comparer, and for the
            // profile and therapy that comparer already handles null on either side. The rest are
            // direct comparisons, where strings match by exact characters and null equals only
            // null. A member left out of this chain is ignored when deciding equality.
            return cDeviceDTO.ObjectsAreEqual(poPatient1.Devices, poPatient2.Devices)
                && cPatientProfileDTO.ObjectsAreEqual(poPatient1.PatientProfile, poPatient2.PatientProfile)
                && cPatientTherapyDTO.ObjectsAreEqual(poPatient1.PatientTherapy, poPatient2.PatientTherapy)
                && poPatient1.DateOfBirth == poPatient2.DateOfBirth
                && poPatient1.EmailAddress == poPatient2.EmailAddress
                && poPatient1.FirstName == poPatient2.FirstName
                && poPatient1.Gender == poPatient2.Gender
                && poPatient1.Height == poPatient2.Height
                && poPatient1.Id == poPatient2.Id
                && poPatient1.LastName == poPatient2.LastName
                && poPatient1.MiddleName == poPatient2.MiddleName
                && poPatient1.Notes == poPatient2.Notes
                && poPatient1.PhoneNumber1 == poPatient2.PhoneNumber1
                && poPatient1.PhoneNumber2 == poPatient2.PhoneNumber2
                && poPatient1.Street == poPatient2.Street
                && poPatient1.Weight == poPatient2.Weight
                && poPatient1.LastClientSyncTimeStamp == poPatient2.LastClientSyncTimeStamp
                && poPatient1.LastServerSyncTimeStamp == poPatient2.LastServerSyncTimeStamp
                && poPatient1.OnlineId == poPatient2.OnlineId
                && poPatient1.OnlineUserId == poPatient2.OnlineUserId
                && poPatient1.mdtPatientConsentConfirmationDate == poPatient2.mdtPatientConsentConfirmationDate;
        }

        /// <summary>
        /// Gets and sets <see cref="cDeviceDTO"/> array.
        /// </summary>
        public cDeviceDTO[] Devices
        {
            // The same array instance is handed in and out without copying, so changing an element
            // through one holder shows in every other holder of that array.
            get
            {
                return maDevices;
            }
            set
            {
                maDevices = value;
            }
        }
    }
}
