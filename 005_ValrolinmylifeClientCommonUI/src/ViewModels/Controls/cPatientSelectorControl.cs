/*
 * Backs a patient picker that is visible only in clinic (administration) mode, and keeps it in
 * step with the UI patient service. The constructor subscribes to the service's active-patient,
 * patient-data and change-availability events and to the administration message. The first two
 * refresh the display through UpadatePatientData; the last two update the availability,
 * clinic-mode and visibility flags. A choice from the search control arrives by setting
 * FoundPatientIdFromSearchControl, which closes the dropdown, asks the service to switch patients
 * and clears the id again. The view hooks ShowPatients and PatientSelected to react when the
 * dropdown toggles or a displayed patient is set.
 */
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Valrolin.mylife.Client.CommonUI.Messages;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Controls
{
    public class cPatientSelectorControl : cViewModelBase
    {
        private iUIPatientService moUIPatientService;

        private ObservableCollection<cPatientPresenter> moPatientListToShow;

        /// <summary>
        /// Holds an id only briefly: it is reset to Guid.Empty once the switch has been handled,
        /// and again in every UpadatePatientData call.
        /// </summary>
        private Guid mtFoundPatientIdFromSearchControl;

        private cPatientPresenter mtDisplayedSelectedPatient;

        private bool mbShowDropdownPatientList;

        private bool mbIsClinicMode;

        private string mtDisplayedPatientFullName;

        private bool mbCanUnselectPatient;

        private bool mbIsControlVisible;

        /// <summary>
        /// Starts true, so patient changes are offered until the service reports otherwise through
        /// PatientChangeAvailableChanged.
        /// </summary>
        private bool mbChangePatientAvailable = true;
        /// <summary>
        /// protected constructor, neccessary for ServiceLocator
        /// </summary>
        protected cPatientSelectorControl()
        {
        }

        /// <summary>
        /// Events are subscribed before UpadatePatientData runs, and clinic mode is read from user
        /// preferences before visibility is set from it; the final refresh may still hide the
        /// control when the service has no patients.
        /// </summary>
        public cPatientSelectorControl(cLanguageService poLanguageService, iUIPatientService poUIPatientService, IExecutionContext poExecutionContext): base(poLanguageService)
     
        {
            this.moUIPatientService = poUIPatientService;
            this.moUIPatientService.ActivePatientChanged += this.MoUIPatientService_ActivePatientChanged;
            this.moUIPatientService.PatientDataChanged += this.MoUIPatientService_PatientDataChanged;
            this.moUIPatientService.PatientChangeAvailableChanged += this.MoUIPatientService_PatientChangeAvailableChanged;
            // Administration changes switch clinic mode and visibility together.
            Messenger.Default.Register<cAdministrationEnabledInfo>(this, new Action<cAdministrationEnabledInfo>(this.AdminstrationRightChanged));
            this.mbIsClinicMode = poExecutionContext.GetUserPreferences().AdministrationEnabled;
            this.DeselectPatient = new RelayCommand(new Action(DeselectPatientAction));
            this.IsControlVisible = this.mbIsClinicMode;
            this.CanUnselectPatient = false;
            this.UpadatePatientData();

        }

        private void MoUIPatientService_PatientChangeAvailableChanged(bool pbCanChangeActivePatient)
        {
            this.ChangePatientAvailable = pbCanChangeActivePatient;
        }

        public System.Action ShowPatients { get; set; }

        public System.Action<cPatientPresenter> PatientSelected { get; set; }

        public bool ChangePatientAvailable
        {
            get
            {
                return this.mbChangePatientAvailable;
            }

            set
            {
                this.mbChangePatientAvailable = value;
                this.RaisePropertyChanged("ChangePatientAvailable");
            }
        }

        /// <summary>
        /// Gets or sets the mo ui patient service.
        /// </summary>
        /// <value>The mo ui patient service.</value>
        public iUIPatientService UIPatientService
        {
            get
            {
                return this.moUIPatientService;
            }

            private set
            {
                this.moUIPatientService = value;
            }
        }

        public Guid FoundPatientIdFromSearchControl
        {
            get
            {
                return this.mtFoundPatientIdFromSearchControl;
            }
            // A non-empty id closes the dropdown and switches patient, and then the field returns
            // to Guid.Empty before notification. A bound view therefore reads Guid.Empty back, and
            // the same id can be chosen again later.
            set
            {
                this.mtFoundPatientIdFromSearchControl = value;
                if (this.mtFoundPatientIdFromSearchControl != Guid.Empty)
                {
                    this.ShowDropdownPatientList = false;
                    this.ChangePatient(this.mtFoundPatientIdFromSearchControl);
                    this.mtFoundPatientIdFromSearchControl = Guid.Empty;
                    this.CanUnselectPatient = false;
                }
                    
                this.RaisePropertyChanged("FoundPatientIdFromSearchControl");
            }
        }

        public cPatientPresenter DisplayedSelectedPatient
        {
            get
            {
                return this.mtDisplayedSelectedPatient;
            }
            set
            {
                // A null value leaves the stored patient unchanged, but PatientSelected is still
                // invoked with null and change notification is still raised.
                if (value != null)
                {
                    if (this.mtDisplayedSelectedPatient != value)   //this if avoids an infinate loop
                        this.mtDisplayedSelectedPatient = value;
                } 
                PatientSelected?.Invoke(value);


                this.RaisePropertyChanged("DisplayedSelectedPatient");
            }
        }

        public string DisplayedPatientFullName
        {
            get
            {
                return this.mtDisplayedPatientFullName;
            }
            set
            {
                this.mtDisplayedPatientFullName = value;
                this.RaisePropertyChanged("DisplayedPatientFullName");
            }
        }

        public RelayCommand DeselectPatient { get; private set; }

        public bool ShowDropdownPatientList
        {
            get
            {
                return this.mbShowDropdownPatientList;
            }
            set
            {
                // Outside clinic mode the assignment is ignored completely, with no notification
                // and no ShowPatients call.
                if (this.IsClinicMode)
                {
                    this.mbShowDropdownPatientList = value;
                    // Closing always clears CanUnselectPatient. Opening sets it only when a real
                    // patient, not cPatient.Null, is displayed; otherwise it keeps its previous
                    // value.
                    if (!this.mbShowDropdownPatientList)
                    {
                        this.CanUnselectPatient = false;
                    }
                    else if (this.DisplayedSelectedPatient.Patient != cPatient.Null)
                    {
                        this.CanUnselectPatient = true;
                    }
                    this.RaisePropertyChanged("ShowDropdownPatientList");
                    ShowPatients?.Invoke();
                }
            }
        }

        public bool IsClinicMode
        {
            get
            {
                return this.mbIsClinicMode;
            }
            set
            {
                this.mbIsClinicMode = value;
                this.RaisePropertyChanged("IsClinicMode");
            }
        }

        public bool CanUnselectPatient
        {
            get
            {
                return this.mbCanUnselectPatient;
            }
            set
            {
                this.mbCanUnselectPatient = value;
                this.RaisePropertyChanged("CanUnselectPatient");
            }
        }

        public bool IsControlVisible
        {
            get
            {
                return this.mbIsControlVisible;
            }
            set
            {
                this.mbIsControlVisible = value;
                this.RaisePropertyChanged("IsControlVisible");
            }
        }

        private void AdminstrationRightChanged(cAdministrationEnabledInfo poAdminEnabled)
        {
            this.IsClinicMode = poAdminEnabled.IsAdministrationEnabled;
            this.IsControlVisible = poAdminEnabled.IsAdministrationEnabled;
        }

        private void MoUIPatientService_PatientDataChanged()
        {
            this.UpadatePatientData();
        }

        /// <summary>
        /// With no argument the service's active patient is shown; a supplied presenter is shown
        /// instead.
        /// </summary>
        private void UpadatePatientData(cPatientPresenter poPatientPresenter = null)
        {
            // With zero patients the control is hidden. Otherwise its visibility follows clinic
            // mode.
            var lnNumberOfPatients = this.moUIPatientService.GetAllPatients().Count;
            //Erase temporaly saved guid, so that it gets not overwritten
            this.mtFoundPatientIdFromSearchControl = Guid.Empty;
            if (poPatientPresenter == null)
            {
                this.DisplayedSelectedPatient = this.moUIPatientService.GetActivePatient();
            }
            else
            {
                this.DisplayedSelectedPatient = poPatientPresenter;
            }
            // The name is read from the field, so a null presenter leaves the previous patient's
            // name in place, because the setter ignores null.
            this.DisplayedPatientFullName = this.mtDisplayedSelectedPatient.PatientLastNameFirstNameBirthDate; 
           
            this.CanUnselectPatient = false;
       
            // For example, with 3 patients in clinic mode the control is visible, and with 0
            // patients it is hidden whatever the mode.
            if (lnNumberOfPatients == 0)
            {
                this.IsControlVisible = false;
            }
            else
            {
                this.IsControlVisible = this.IsClinicMode;
            }
        }
        /// <summary>
        /// Deselection switches the service to its NullPatient. The service's ActivePatientChanged
        /// event, if raised, refreshes the display through UpadatePatientData.
        /// </summary>
        private void DeselectPatientAction()
        {
            this.moUIPatientService.ChangePatient(this.moUIPatientService.NullPatient);
            this.ShowDropdownPatientList = false;
            this.CanUnselectPatient = false;
        }

        private void MoUIPatientService_ActivePatientChanged(cPatientPresenter poChangedPatient)
        {
            this.UpadatePatientData();
        }

        private void ChangePatient(Guid ptPatientId)
        {
            // First throws when no patient in the service's list has this id.
            cPatientPresenter newPatient = this.moUIPatientService.GetAllPatients().Where(patient => patient.Patient.Id == ptPatientId).First();
            if (newPatient != null && DisplayedSelectedPatient != newPatient)
            {
                this.DisplayedSelectedPatient = newPatient;
                // When the service refuses the change, the display is refreshed with the service's
                // active patient.
                if (!this.moUIPatientService.ChangePatient(newPatient))
                {
                    this.UpadatePatientData();
                }
            }
        }
    }
}
