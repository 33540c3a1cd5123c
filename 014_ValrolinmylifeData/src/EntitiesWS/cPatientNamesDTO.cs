/*
 * Carries patient and user ids, a first and last name and a device array as named data members;
 * the array is held by reference, not copied.
 */
using System;
using System.Runtime.Serialization;
using Valrolin.mylife.Data.Entities;

namespace Valrolin.mylife.Data.EntitiesWS
{
	public class cPatientNamesDTO : cDataTransferObjectBase
	{
		[DataMember(Name = "PatientId")]
		public Guid PatientId { get; set; }

		[DataMember(Name = "UserId")]
		public Guid UserId { get; set; }

		[DataMember(Name = "FirstName")]
		public string FirstName { get; set; }

		[DataMember(Name = "LastName")]
		public string LastName { get; set; }

		[DataMember(Name = "Devices")]
		public cDeviceDTO[] Devices { get; set; }
	}
}
