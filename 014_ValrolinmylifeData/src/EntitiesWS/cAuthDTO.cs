/*
 * Carries a user id and an authentication token string as named data members, with no logic.
 */
using System;
using System.Runtime.Serialization;

using Valrolin.mylife.Data.Entities;

namespace Valrolin.mylife.Data.EntitiesWS
{
	public class cAuthDTO : cDataTransferObjectBase
	{
		[DataMember(Name = "UserId")]
		public Guid UserId { get; set; }

		[DataMember(Name = "AuthToken")]
		public string AuthToken { get; set; }
	}
}
