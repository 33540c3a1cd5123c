/*
 * Wraps one event type as a row with a tracked checkbox. Changing EventIsTracked does not store
 * the requested value directly. Instead it calls the owner's callback, which saves the change and
 * returns the state to show. It then calls the second callback so the owner refreshes its
 * all-selected state.
 */
using System;
using GalaSoft.MvvmLight;
using Valrolin.mylife.Client.Entities;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Windows
{
    /// <summary>
    /// view-model for PatientEventTypesListItem
    /// </summary>
    public class cPatientEventTypesListItem : ViewModelBase
    {
        private bool mbEventIsTracked;
        private readonly cEventType moEventType;
        /// <summary>
        /// Takes the type id and the requested state, and returns the state the row should keep.
        /// </summary>
        private readonly Func<int, bool, bool> moUpdateTrackedEventsWith;
        private Action moUpdateAllValuesSelected;

        public cPatientEventTypesListItem(cEventType poEventType,
            bool pbIsBeingTracked, Func<int, bool, bool> poUpdateTrackedEventsWith,
            Action poUpdateAllValuesSelected)
        {
            moEventType = poEventType;
            mbEventIsTracked = pbIsBeingTracked;
            moUpdateTrackedEventsWith = poUpdateTrackedEventsWith;
            moUpdateAllValuesSelected = poUpdateAllValuesSelected;
        }

        /// <summary>
        /// Wrapper-Property
        /// </summary>
        public bool EventIsTracked
        {
            get { return mbEventIsTracked; }
            set
            {
                // The requested value is replaced by what the callback returns, so the checkbox
                // shows the state the callback reports rather than the one clicked.
                value = moUpdateTrackedEventsWith(EventType.Id, value);
                Set(() => EventIsTracked, ref mbEventIsTracked, value);
                // Runs even when Set found no change.
                moUpdateAllValuesSelected();
            }
        }

        /// <summary>
        /// Sets the state without calling the tracking callback, so nothing is stored; the view is
        /// told under EventIsTracked.
        /// </summary>
        public void SetEventIsTrackedWithoutNotify(bool pbStatus)
        {
            mbEventIsTracked = pbStatus;
            RaisePropertyChanged(() => EventIsTracked);
        }

        /// <summary>
        /// Wrapper-Property
        /// </summary>
        public cEventType EventType
        {
            get { return moEventType; }
        }
    }
}
