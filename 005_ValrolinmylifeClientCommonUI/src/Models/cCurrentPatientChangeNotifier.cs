using Autofac;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;

namespace Valrolin.mylife.Client.CommonUI.Models
{
    /// <summary>
    /// Holds the currently selected patient and raises SelectedPatientChangedEvent whenever a
    /// different patient is assigned.
    /// </summary>
    public class cCurrentPatientChangeNotifier : iCurrentPatientChangeNotifier, IPatientSelector
    {
        private cPatient moSelectedPatient;

        public cCurrentPatientChangeNotifier()
        {
            // No handler can be attached before the constructor ends, so this call raises nothing.
            OnPatientChanged();
            // Starts with cPatient.Null rather than a null reference.
            moSelectedPatient = cPatient.Null;
        }

        public event SelectedPatientChangeEventHandler SelectedPatientChangedEvent;

        public cPatient SelectedPatient
        {
            get { return moSelectedPatient; }

            set
            {
                // Assigning the same patient again raises no event.
                if (moSelectedPatient == value)
                {
                    return;
                }
                moSelectedPatient = value;
                OnPatientChanged();
            }
        }

        private void OnPatientChanged()
        {
            // Copying to a local means a handler removed between the check and the call cannot
            // cause a null invocation.
            SelectedPatientChangeEventHandler loHandler = SelectedPatientChangedEvent;
            if (loHandler != null)
            {
                loHandler(this, new cPatientChangedEventArgs(moSelectedPatient));
            }
        }
    }
}
