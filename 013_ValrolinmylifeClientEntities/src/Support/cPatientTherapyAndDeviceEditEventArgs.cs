/*
 * Event data pairing an edited patient therapy with the device list changes made alongside it;
 * both properties can still be set after construction.
 */
using System;

namespace Valrolin.mylife.Client.Entities.Support
{
	public class cPatientTherapyAndDeviceEditEventArgs : EventArgs
	{
		public cPatientTherapyAndDeviceEditEventArgs(cPatientTherapy pPatientTherapy, cPatientDeviceListChanges poDeviceListChanges)
		{
			PatientTherapy = pPatientTherapy;
			DeviceListChanges = poDeviceListChanges;
		}

		public cPatientTherapy PatientTherapy { get; set; }
		public cPatientDeviceListChanges DeviceListChanges { get; set; }
	}
}
