/*
 * Carries the patient that became current to event handlers; the patient is set once at
 * construction and can only be read afterwards.
 */
using System;
using Valrolin.mylife.Client.Entities;

namespace Valrolin.mylife.Client.Services
{
    public class cPatientChangedEventArgs : EventArgs
    {
        private readonly cPatient moCurrentPatient;

        public cPatientChangedEventArgs(cPatient poPatient)
        {
            this.moCurrentPatient = poPatient;
        }

        public cPatient CurrentPatient
        {
            get
            {
                return this.moCurrentPatient;
            }
        }
    }
}
