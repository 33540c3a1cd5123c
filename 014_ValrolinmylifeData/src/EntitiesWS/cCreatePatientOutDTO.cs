/*
 * Carries an online patient id, an online user id and a server DateTime as named data members;
 * unset Guids stay Guid.Empty.
 */
using System;
using System.Runtime.Serialization;

using Valrolin.mylife.Data.Entities;

namespace Valrolin.mylife.Data.EntitiesWS
{
	public class cCreatePatientOutDTO : cDataTransferObjectBase
	{
		[DataMember(Name = "OnlinePatientId")]
		public Guid OnlinePatientId { get; set; }

		[DataMember(Name = "OnlineUserId")]
		public Guid OnlineUserId { get; set; }

		[DataMember(Name = "ServerDateTimeAfterCreationUTC")]
		public DateTime ServerDateTimeAfterCreationUTC { get; set; }
	}
}
