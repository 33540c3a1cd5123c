/*
 * Holds one patient's personal, contact and body data together with a nested profile, therapy and
 * device list. Each is exposed through a property over a private field, and every property except
 * Devices is tagged with a DataMember name. The static ObjectsAreEqual decides equality by
 * comparing every property. It hands the devices, profile and therapy to the ObjectsAreEqual of
 * their own types before it checks the scalar fields.
 */
using Valrolin.mylife.Core.Common;
using System;
using System.Runtime.Serialization;

namespace Valrolin.mylife.Data.Entities._1_0
{
	public class cPatientDTO : cDataTransferObjectBase
	{
		private Guid mId;
		private string mtFirstName;
		private string mtMiddleName;
		private string mtLastName;
		private int miGender;
		private DateTime? mdtDateOfBirth;
		private string mtEmailAddress;
		private string mtPhoneNumber1;
		private string mtPhoneNumber2;
		private decimal mdHeight;
		private decimal mdWeight;
		private string mtStreet;
		private string mtNotes;
		/// <summary>
		/// OnlineId and OnlineUserId are plain Guids, so an unset value is Guid.Empty rather than
		/// null.
		/// </summary>
		private Guid moOnlineId;
		private Guid moOnlineUserId;

		/// <summary>
		/// Nested objects are held by reference: the setters store exactly the instance passed, so
		/// changes made through that instance are visible here.
		/// </summary>
		private cPatientProfileDTO moPatientProfile;
		private cPatientTherapyDTO moPatientTherapy;

		private cDeviceDTO[] maDevices;

		[DataMember(Name = "Id")]
		public Guid Id
		{
			get { return mId; }
			set { mId = value; }
		}

		[DataMember(Name = "FirstName")]
		public string FirstName
		{
			get { return mtFirstName; }
			set { mtFirstName = value; }
		}

		[DataMember(Name = "MiddleName")]
		public string MiddleName
		{
			get { return mtMiddleName; }
			set { mtMiddleName = value; }
		}

		[DataMember(Name = "LastName")]
		public string LastName
		{
			get { return mtLastName; }
			set { mtLastName = value; }
		}

		[DataMember(Name = "Gender")]
		public int Gender
		{
			get { return miGender; }
			set { miGender = value; }
		}

		[DataMember(Name = "DateOfBirth")]
		public DateTime? DateOfBirth
		{
			get { return mdtDateOfBirth; }
			set { mdtDateOfBirth = value; }
		}

		[DataMember(Name = "EmailAddress")]
		public string EmailAddress
		{
			get { return mtEmailAddress; }
			set { mtEmailAddress = value; }
		}

		[DataMember(Name = "PhoneNumber1")]
		public string PhoneNumber1
		{
			get { return mtPhoneNumber1; }
			set { mtPhoneNumber1 = value; }
		}

		[DataMember(Name = "PhoneNumber2")]
		public string PhoneNumber2
		{
			get { return mtPhoneNumber2; }
			set { mtPhoneNumber2 = value; }
		}

		[DataMember(Name = "Height")]
		public decimal Height
		{
			get { return mdHeight; }
			set { mdHeight = value; }
		}

		[DataMember(Name = "Weight")]
		public decimal Weight
		{
			get { return mdWeight; }
			set { mdWeight = value; }
		}

		[DataMember(Name = "Street")]
		public string Street
		{
			get { return mtStreet; }
			set { mtStreet = value; }
		}

		[DataMember(Name = "Notes")]
		public string Notes
		{
			get { return mtNotes; }
			set { mtNotes = value; }
		}

		[DataMember(Name = "PatientProfile")]
		public cPatientProfileDTO PatientProfile
		{
			get { return moPatientProfile; }
			set { moPatientProfile = value; }
		}

		[DataMember(Name = "PatientTherapy")]
		public cPatientTherapyDTO PatientTherapy
		{
			get { return moPatientTherapy; }
			set { moPatientTherapy = value; }
		}

		/// <summary>
		/// Unlike every other property, Devices has no DataMember attribute, yet ObjectsAreEqual
		/// still compares it.
		/// </summary>
		public cDeviceDTO[] Devices
		{
			get { return maDevices; }
			set { maDevices = value; }
		}

		/// <summary>
		/// These are auto-properties with no backing field declared here; as non-nullable DateTime
		/// they hold DateTime.MinValue until set.
		/// </summary>
		[DataMember(Name = "LastClientSyncTimeStamp")]
		public DateTime LastClientSyncTimeStamp { get; set; }

		[DataMember(Name = "LastServerSyncTimeStamp")]
		public DateTime LastServerSyncTimeStamp { get; set; }

		[DataMember(Name = "OnlineId")]
		public Guid OnlineId
		{
			get { return moOnlineId; }
			set { moOnlineId = value; }
		}

		[DataMember(Name = "OnlineUserId")]
		public Guid OnlineUserId
		{
			get { return moOnlineUserId; }
			set { moOnlineUserId = value; }
		}

		/// <summary>
		/// The property wraps the protected field declared just below it, which derived types can
		/// read and set directly; ObjectsAreEqual also reads that field rather than the property.
		/// </summary>
		[DataMember(Name = "PatientConsentConfirmationDate")]
		public long? PatientConsentConfirmationDate
		{
			get { return mdtPatientConsentConfirmationDate; }
			set { mdtPatientConsentConfirmationDate = value; }
		}
		protected long? mdtPatientConsentConfirmationDate;

		/// <summary>
		/// The same reference, including both null, gives true, and exactly one null gives false.
		/// Otherwise the &amp;&amp; chain stops at the first mismatch, so the nested comparisons
		/// run first. Strings use ordinal, case-sensitive ==, and a null DateOfBirth equals only
		/// null. DateTime == compares ticks and ignores Kind, and decimal == compares value, so
		/// 70.0m and 70.00m count as equal.
		/// </summary>
		public static bool ObjectsAreEqual(cPatientDTO poPatient1, cPatientDTO poPatient2)
		{
			if (ReferenceEquals(poPatient1, poPatient2))
				return true;

			if (poPatient1 == null || poPatient2 == null)
				return false;

			if (cDeviceDTO.ObjectsAreEqual(poPatient1.Devices, poPatient2.Devices) &&
                cPatientProfileDTO.ObjectsAreEqual(poPatient1.PatientProfile, poPatient2.PatientProfile) &&
                cPatientTherapyDTO.ObjectsAreEqual(poPatient1.PatientTherapy, poPatient2.PatientTherapy) &&
                poPatient1.DateOfBirth == poPatient2.DateOfBirth &&
				poPatient1.EmailAddress == poPatient2.EmailAddress &&
				poPatient1.FirstName == poPatient2.FirstName &&
				poPatient1.Gender == poPatient2.Gender &&
				poPatient1.Height == poPatient2.Height &&
				poPatient1.Id == poPatient2.Id &&
				poPatient1.LastName == poPatient2.LastName &&
				poPatient1.MiddleName == poPatient2.MiddleName &&
				poPatient1.Notes == poPatient2.Notes &&
				poPatient1.PhoneNumber1 == poPatient2.PhoneNumber1 &&
				poPatient1.PhoneNumber2 == poPatient2.PhoneNumber2 &&
				poPatient1.Street == poPatient2.Street &&
				poPatient1.Weight == poPatient2.Weight &&
				poPatient1.LastClientSyncTimeStamp == poPatient2.LastClientSyncTimeStamp &&
				poPatient1.LastServerSyncTimeStamp == poPatient2.LastServerSyncTimeStamp &&
				poPatient1.OnlineId == poPatient2.OnlineId &&
				poPatient1.OnlineUserId == poPatient2.OnlineUserId &&
				poPatient1.mdtPatientConsentConfirmationDate == poPatient2.mdtPatientConsentConfirmationDate)
				return true;

			return false;
		}
	} //- End class cPatientDTO
} //- End namespace Valrolin.mylife.Data.Entities._1_0
