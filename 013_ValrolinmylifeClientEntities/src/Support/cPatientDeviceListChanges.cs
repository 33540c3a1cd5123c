/*
 * Event data naming the patient and the devices added, updated and deleted in one edit; the lists
 * are stored as given.
 */
using System;
using System.Collections.Generic;

namespace Valrolin.mylife.Client.Entities.Support
{
	public class cPatientDeviceListChanges : EventArgs
	{
		public cPatientDeviceListChanges(Guid ptPatientId, List<cDevice> poAddedDevices, List<cDevice> poUpdatedDevices, List<cDevice> poDeletedDevices)
		{
			moAddedDevices = poAddedDevices;
			moDeletedDevices = poDeletedDevices;
			moUpdatedDevices = poUpdatedDevices;
			PatientId = ptPatientId;
		}

		private readonly List<cDevice> moAddedDevices;

		public List<cDevice> AddedDevices
		{
			get { return moAddedDevices; }
		}

		private readonly List<cDevice> moDeletedDevices;

		public List<cDevice> DeletedDevices
		{
			get { return moDeletedDevices; }
		}

		public Guid PatientId { get; set; }

		private readonly List<cDevice> moUpdatedDevices;

		public List<cDevice> UpdatedDevices
		{
			get { return moUpdatedDevices; }
		}

		public bool IsAnythingChanged
		{
			// All three lists must be set, since a null list throws here; the result is true when
			// any of them has items.
			get { return moAddedDevices.Count > 0 || moDeletedDevices.Count > 0 || moUpdatedDevices.Count > 0; }
		}
	}
}
