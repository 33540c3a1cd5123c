/*
 * Carries a first name, a last name and a non-nullable birth date as named data members, so an
 * unset BirthDate is DateTime.MinValue.
 */
using System;
using System.Runtime.Serialization;

using Valrolin.mylife.Data.Entities;

namespace Valrolin.mylife.Data.EntitiesWS
{
	public class cCreatePatientInDTO : cDataTransferObjectBase
	{
		[DataMember(Name = "FirstName")]
		public string FirstName { get; set; }

		[DataMember(Name = "LastName")]
		public string LastName { get; set; }

		[DataMember(Name = "BirthDate")]
		public DateTime BirthDate { get; set; }
	}
}
