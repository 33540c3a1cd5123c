using Valrolin.mylife.Data.Entities;
using System;
using System.Runtime.Serialization;

namespace Valrolin.mylife.Data.EntitiesWS
{
	/// <summary>
	/// Sync session state: server time, names of files that have changes, and an access value.
	/// </summary>
	public class cSyncSessionDTO : cDataTransferObjectBase
	{
		[DataMember(Name = "ServerTime")]
		public DateTime ServerTime { get; set; }

		[DataMember(Name = "FilesWithChanges")]
		public string[] FilesWithChanges { get; set; }

		[DataMember(Name = "Access")]
		public Int16 Access { get; set; }
	}
}
