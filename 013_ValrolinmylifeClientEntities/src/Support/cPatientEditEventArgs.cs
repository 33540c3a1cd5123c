/*
 * Event data carrying an edited patient and whether that patient is new.
 */
using System;

namespace Valrolin.mylife.Client.Entities.Support
{
	public class cPatientEditEventArgs : EventArgs
	{
		public cPatientEditEventArgs(cPatient pPatient, bool isNew)
		{
			Patient = pPatient;
			IsNew = isNew;
		}

		public bool IsNew { get; set; }

		public cPatient Patient { get; set; }
	}
}
