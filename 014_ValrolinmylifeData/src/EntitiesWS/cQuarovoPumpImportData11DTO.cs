/*
 * Groups raw pump import payloads as byte arrays, jagged for alerts, events and settings and flat
 * for versions, date, time and serial number, without DataMember attributes.
 */
using Valrolin.mylife.Data.Entities;

namespace Valrolin.mylife.Data.EntitiesWS
{
	public class cQuarovoPumpImportData11DTO : cDataTransferObjectBase
	{
		public byte[][] Alerts { get; set; }

		public byte[][] Events { get; set; }

		public byte[][] Settings { get; set; }

		public byte[] MasterSoftwareVersion { get; set; }

		public byte[] SupervisorSoftwareVersion { get; set; }

		public byte[] SystemDate { get; set; }

		public byte[] SystemTime { get; set; }

		public byte[] SerialNumber { get; set; }
	}
}
