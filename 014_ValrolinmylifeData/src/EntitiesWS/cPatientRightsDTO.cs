using System.Runtime.Serialization;

using Valrolin.mylife.Data.Entities;

namespace Valrolin.mylife.Data.EntitiesWS
{
	/// <summary>
	/// One entry of the patient list the sync service returns: the kind of access and whether it is new.
	/// </summary>
	public class cPatientRightsDTO : cDataTransferObjectBase
	{
		public enum cPatientEntryType
		{
			BeingMonitored
		}

		[DataMember(Name = "Access")]
		public cPatientEntryType Access { get; set; }

		[DataMember(Name = "IsNew")]
		public bool IsNew { get; set; }

		/// <summary>
		/// The online id of the patient.
		/// </summary>
		[DataMember(Name = "PatientId")]
		public System.Guid PatientId { get; set; }

		/// <summary>
		/// Set when the pairing was removed online, so the local copy is deleted.
		/// </summary>
		[DataMember(Name = "Deleted")]
		public bool Deleted { get; set; }
	}
}
