using System;
using System.Runtime.Serialization;

namespace Valrolin.mylife.Data.Entities
{
    /// <summary>
    /// Data transfer object for an <see cref="Valrolin.mylife.Model.cEntityActivity"/>
    /// </summary>
    public class cActivityDTO : cDataTransferObjectBase
    {
        /// <summary>
        /// Gets or sets the activity date.
        /// </summary>
        /// <value>
        /// The activity date.
        /// </value>
        [DataMember(Name = "ActivityDate")]
        public long ActivityDate { get; set; }

        /// <summary>
        /// Gets or sets the patient ID.
        /// </summary>
        /// <value>
        /// The patient ID.
        /// </value>
        [DataMember(Name = "PatientID")]
        public string PatientID { get; set; }

        /// <summary>
        /// Gets or sets the firstname.
        /// </summary>
        /// <value>
        /// The firstname.
        /// </value>
        [DataMember(Name = "FirstName")]
        public string FirstName { get; set; }

        /// <summary>
        /// Gets or sets the lastname.
        /// </summary>
        /// <value>
        /// The lastname.
        /// </value>
        [DataMember(Name = "LastName")]
        public string LastName { get; set; }

        /// <summary>
        /// Gets or sets the date of birth.
        /// </summary>
        /// <value>
        /// The date of birth.
        /// </value>
        [DataMember(Name = "DateOfBirth")]
        public DateTime? DateOfBirth { get; set; }

        /// <summary>
        /// Gets or sets the type of the diabetes.
        /// </summary>
        /// <value>
        /// The type of the diabetes.
        /// </value>
        [DataMember(Name = "DiabetesType")]
        public Int32 DiabetesType { get; set; }

        /// <summary>
        /// Gets or sets the email address.
        /// </summary>
        /// <value>
        /// The email address.
        /// </value>
        [DataMember(Name = "EmailAddress")]
        public string EmailAddress { get; set; }

        /// <summary>
        /// Gets or sets the phone number.
        /// </summary>
        /// <value>
        /// The phone number.
        /// </value>
        [DataMember(Name = "PhoneNumber")]
        public string PhoneNumber { get; set; }

        /// <summary>
        /// Gets or sets the name of the physician.
        /// </summary>
        /// <value>
        /// The name of the physician.
        /// </value>
        [DataMember(Name = "NameOfPhysician")]
        public string NameOfPhysician { get; set; }

        /// <summary>
        /// Gets or sets the type of the diabetes therapy.
        /// </summary>
        /// <value>
        /// The type of the diabetes therapy.
        /// </value>
        [DataMember(Name = "DiabetesTherapyType")]
        public Int32 DiabetesTherapyType { get; set; }

        /// <summary>
        /// Gets or sets the name of the device.
        /// </summary>
        /// <value>
        /// The name of the device.
        /// </value>
        [DataMember(Name = "DeviceAndSerialNumber")]
        public string DeviceAndSerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the activity.
        /// </summary>
        /// <value>
        /// The activity.
        /// </value>
        [DataMember(Name = "Activity")]
        public Int32 Activity { get; set; }
      
        /// <summary>
        /// Gets or sets the gender.
        /// </summary>
        /// <value>
        /// The gender.
        /// </value>
        [DataMember(Name = "Gender")]
        public Int32 Gender { get; set; }
        /// <summary>
        /// Determines whether both objects are equal.
        /// </summary>
        /// <param name="poActivity1">The po activity1.</param>
        /// <param name="poActivity2">The po activity2.</param>
        /// <returns></returns>
        public static bool ObjectsAreEqual(cActivityDTO poActivity1, cActivityDTO poActivity2)
        {
            // Do nothing if they are references to the same object.
            if (poActivity1 == poActivity2)
            {
                // Also covers both arguments being null, which count as equal.
                return true;
            }

            // Return a value indicating difference if one of them is null.
            if (poActivity1 == null || poActivity2 == null)
            {
                // Exactly one argument is null here.
                return false;
            }

            // Do a comparison of each value.
            return (poActivity1.ActivityDate == poActivity2.ActivityDate) && 
            (poActivity1.PatientID == poActivity2.PatientID) && 
            (poActivity1.FirstName == poActivity2.FirstName) && 
            (poActivity1.LastName == poActivity2.LastName) && 
            (((poActivity1.DateOfBirth == null) && (poActivity2.DateOfBirth == null)) ||
            ((poActivity1.DateOfBirth != null) && (poActivity2.DateOfBirth != null) && 
            (poActivity1.DateOfBirth == poActivity2.DateOfBirth))) && 
            (poActivity1.DiabetesType == poActivity2.DiabetesType) && 
            (poActivity1.EmailAddress == poActivity2.EmailAddress) && 
            (poActivity1.PhoneNumber == poActivity2.PhoneNumber) && 
            (poActivity1.NameOfPhysician == poActivity2.NameOfPhysician) && 
            (poActivity1.DiabetesTherapyType == poActivity2.DiabetesTherapyType) &&
            (poActivity1.DeviceAndSerialNumber == poActivity2.DeviceAndSerialNumber) &&
            (poActivity1.Activity == poActivity2.Activity) &&
            (poActivity1.Gender == poActivity2.Gender);
        }
    }
}
