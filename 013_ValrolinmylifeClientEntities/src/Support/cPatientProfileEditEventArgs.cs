/*
 * Event data carrying the edited patient profile, which can still be set after construction.
 */
using System;

namespace Valrolin.mylife.Client.Entities.Support
{
	public class cPatientProfileEditEventArgs : EventArgs
	{
		public cPatientProfileEditEventArgs(cPatientProfile pPatientProfile)
		{
			PatientProfile = pPatientProfile;
		}

		public cPatientProfile PatientProfile { get; set; }
	}
}
