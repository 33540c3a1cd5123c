/*
 * Drives the patient list page shown when no patient is selected. Patients from the UI patient
 * service appear in a sortable cModelSorter, with commands to add, edit, delete, invite and select
 * patients. Navigation to patient pages goes through the callback given to the constructor. The
 * view supplies SetTableSetup and GetTableSEtup, so the column layout is pushed to the grid on
 * load and on header changes, and read back into user preferences in ViewIsClosing. Add, edit and
 * select require the service's IsPatientChangeAvailable. Delete also requires the row to be the
 * selected one, the patient not blocked and a confirmation, and afterwards the list is rebuilt
 * from the service.
 */
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.Controls;
using Valrolin.mylife.Client.CommonUI.Messages;
using Valrolin.mylife.Client.CommonUI.SortingComparer;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.CommonUI.ViewModels.Pages;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tables;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Core.Logging;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Controls
{
    public class cPatientSettingsNoPatientSelected : cViewModelBase
    {
        private cPositionModel<cPatientPresenter> moSelectedObject;

        private cTableSetup moTableSetup;

        private readonly cGenericTypeCollection<cDeviceType> moDeviceTypeCollection;

        private readonly iFormatting moFormatting;

        private iUIPatientService moUIPatientService;

        private IExecutionContext moExecutionContext;

        private iMessageService moMessageService;

        private IAuditLogService moAuditLogService;

        private cOnlineServiceWrapper moOnlineServiceWrapper;

        private System.Action<ePatientSettingsViews, cPatientPresenter> moNavigationToPatientPageRequested;
        /// <summary>
        /// Receives the same context as moExecutionContext: ViewIsClosing uses this field, while
        /// RefreshLocalData uses the other one.
        /// </summary>
        private IExecutionContext moExecutioncontext;

        private RelayCommand<object> moInvitePatientCommand;

        private RelayCommand<object> moEditPatientCommand;

        private RelayCommand<object> moDeletePatientCommand;

        private RelayCommand moChangeGridHeadersCommand;

        private RelayCommand moAddPatientCommand;
    
        private cPatientListHeaderControl moGridHeaderSettings;

        public cPatientSettingsNoPatientSelected(cLanguageService poLanguageService, IExecutionContext poExecutionContext, 
            iUIPatientService poPatientService, iFormatting poFormatting, iDeviceService poDeviceService, cTableSetup poTableSetup,
            iMessageService poMessageService, IAuditLogService poAuditlogService, System.Action<ePatientSettingsViews, cPatientPresenter> navigationToPatientPageRequested, cOnlineServiceWrapper poOnlineServiceWrapper) : base(poLanguageService)
        {
            this.moAuditLogService = poAuditlogService;
            this.moOnlineServiceWrapper = poOnlineServiceWrapper;
            this.moNavigationToPatientPageRequested = navigationToPatientPageRequested;
            this.moExecutioncontext = poExecutionContext;
            this.moUIPatientService = poPatientService;
            this.moFormatting = poFormatting;
            this.moDeviceTypeCollection = poDeviceService.GetDeviceTypes();
            this.moExecutionContext = poExecutionContext;
            this.TableSetup = poTableSetup;
            this.moMessageService = poMessageService;
            this.moNavigationToPatientPageRequested = navigationToPatientPageRequested;

            // The header control reports layout changes back through GridHeaderSettingsChanged.
            this.moGridHeaderSettings = new cPatientListHeaderControl(GridHeaderSettingsChanged);
            
          
        }
        

        /// <summary>
        /// Gets the invite patient command.
        /// </summary>
        /// <value>The invite patient command.</value>
        public RelayCommand<object> InvitePatientCommand
        {
            get
            {
                if (this.moInvitePatientCommand == null)
                {
                    // The parameter is expected to be a cPositionModel<cPatientPresenter> row. Any
                    // other object, null, or a row with no model only logs a warning. The edit and
                    // delete commands below guard their parameter the same way.
                    this.moInvitePatientCommand = new RelayCommand<object>(loSelectedPatient =>
                    {
                        var clmnPresenter = loSelectedPatient as cPositionModel<cPatientPresenter>;
                        if (clmnPresenter == null || clmnPresenter.Model == null)
                        {
                            aLogger.LogWarning(this, "InvitePatientCommand: the selected object or patient was empty");
                            return;
                        }
                        this.InvitePatient(clmnPresenter.Model);
                    });
                }

                return this.moInvitePatientCommand;
            }
            set
            {
                this.moInvitePatientCommand = value;
            }
        }

        /// <summary>
        /// Gets the edit patient command.
        /// </summary>
        /// <value>The edit patient command.</value>
        public RelayCommand<object> EditPatientCommand
        {
            get
            {
                if (this.moEditPatientCommand == null)
                {
                    this.moEditPatientCommand = new RelayCommand<object>(loSelectedPatient =>
                    {
                        var clmnPresenter = loSelectedPatient as cPositionModel<cPatientPresenter>;
                        if (clmnPresenter == null || clmnPresenter.Model == null)
                        {
                            aLogger.LogWarning(this, "EditPatientCommand: the selected object or patient was empty");
                            return;
                        }
                        this.EditPatient(clmnPresenter.Model);
                    });;
                }
                
                return this.moEditPatientCommand;
            }
            set
            {
                this.moEditPatientCommand = value;
            }
        }

       

        /// <summary>
        /// Gets the delete patient command.
        /// </summary>
        /// <value>The delete patient command.</value>
        public RelayCommand<object> DeletePatientCommand
        {
            get
            {
                if (this.moDeletePatientCommand == null)
                {
                    this.moDeletePatientCommand = new RelayCommand<object>(
                        loSelectedPAtient =>
                        {
                            var clmnPresenter = loSelectedPAtient as cPositionModel<cPatientPresenter>;
                            if (clmnPresenter == null || clmnPresenter.Model == null)
                            {
                                aLogger.LogWarning(this, "DeletePatientCommand: the selected object or patient was empty");
                                return;
                            }
                            this.DeletePatient(clmnPresenter.Model);
                        });
                }

                return this.moDeletePatientCommand;
            }
            set
            {
                this.moDeletePatientCommand = value;
            }
        }

        private void InvitePatient(cPatientPresenter poPatientToInvite)
        {
            this.moOnlineServiceWrapper.InvitePatientToOnlineAccount(poPatientToInvite.Patient);
        }
        /// <summary>
        /// Pushes the new layout to the view first, then rebuilds the list unsorted from the
        /// service.
        /// </summary>
        private void GridHeaderSettingsChanged(cTableSetup poSetup) 
        {
            this.SetTableSetup?.Invoke(poSetup);
            this.RefreshLocalData();
        }


        /// <summary>
        /// Gets the change grid headers command.
        /// </summary>
        /// <value>The change grid headers command.</value>
        public ICommand ChangeGridHeadersCommand
        {
            get
            {
                if (this.moChangeGridHeadersCommand == null)
                {
                    this.moChangeGridHeadersCommand = new RelayCommand(ChangeGridHeaders);
                }

                return this.moChangeGridHeadersCommand;
            }
        }

        /// <summary>
        /// Changes the grid headers.
        /// </summary>
        private void ChangeGridHeaders()
        {
            // Loads the current layout into the header control; changes made there return through
            // GridHeaderSettingsChanged.
            this.GridHeaderSettings.InitializeProperties(this.TableSetup);
        }

        /// <summary>
        /// Gets the add patient command.
        /// </summary>
        /// <value>The add patient command.</value>
        public ICommand AddPatientCommand
        {
            get
            {
                if (this.moAddPatientCommand == null)
                {
                    this.moAddPatientCommand = new RelayCommand(AddPatient);
                }

                return this.moAddPatientCommand;
            }
        }

        /// <summary>
        /// Unlike EditPatient, this saves the table layout first and does not check
        /// IsPatientChangeAvailable.
        /// </summary>
        public void EditPatientRequestet(cPatientPresenter poPatient)
        {
            this.ViewIsClosing();
            this.moNavigationToPatientPageRequested?.Invoke(ePatientSettingsViews.Overall, poPatient);
        }
        /// <summary>
        /// Adds the patient.
        /// </summary>
        private void AddPatient()
        {
            if (!this.moUIPatientService.IsPatientChangeAvailable())
            {
                return;
            }
            this.ViewIsClosing();

            // The service's NullPatient is passed because no patient exists yet for the add view.
            this.moNavigationToPatientPageRequested?.Invoke(ePatientSettingsViews.AddPatient, this.moUIPatientService.NullPatient);
        }

        /// <summary>
        /// Views the is closing.
        /// </summary>
        public void ViewIsClosing()
        {

            // The layout is saved only when the view has supplied the delegate and it returns a
            // setup; otherwise preferences are left untouched.
            cTableSetup loSetup = this.GetTableSEtup?.Invoke();
            if (loSetup != null)
            {

                cUserPreferences loUserPreferences = this.moExecutioncontext.GetUserPreferences();
                loUserPreferences.UpdateTableSetup(loSetup);
                this.moExecutioncontext.UpdateUserPreferencesTo(loUserPreferences, false);
            }
        }
        /// <summary>
        /// Gets all items height.
        /// </summary>
        /// <value>All items height.</value>
        public double AllItemsHeight
        {
            get
            {
                // Sum of the rows' ActualHeight, which is 0 for an empty list. RefreshLocalData
                // raises the change for this value.
                return this.PatientsCollection.Sum(x => x.ActualHeight);
            }
        }

        /// <summary>
        /// Edits the patient.
        /// </summary>
        /// <param name="poPatient">The po patient.</param>
        public void EditPatient(cPatientPresenter poPatient)
        {
            if (!this.moUIPatientService.IsPatientChangeAvailable())
            {
                return;
            }
            this.moNavigationToPatientPageRequested?.Invoke(ePatientSettingsViews.Overall, poPatient);
        }

        /// <summary>
        /// Deletes the patient.
        /// </summary>
        /// <param name="poPatient">The po patient.</param>
        public void DeletePatient(cPatientPresenter poPatient)
        {
            // Only the currently selected row can be deleted. For example, pressing delete on row
            // B while row A is selected does nothing.
            if (this.SelectedObject == null || this.SelectedObject.Model.Patient.Id != poPatient.Patient.Id)
            {
                return;
            }
            if (this.IsSelectedPatientBlocked(poPatient.PatientId))
            {
                return;
            }
            if (!this.ConfirmDeletePatient())
            {
                return;
            }

            //Its necessary to check if the patient which is deleted is the current one. If yes, it needs to be unselected
            cPatientPresenter loCurrentPatient = this.moUIPatientService.GetActivePatient();

            cPatient loPatient = this.SelectedObject.Model.Patient;

            if (loPatient != null)
            {
                this.moAuditLogService.AddActivity(cActivity.GetActivityFromPatient(loPatient, eActivities.DeletedPatient, ""));
            }
            // The list is rebuilt from the service after deletion, and cNoSortingComparer drops
            // any column sorting applied earlier.
            this.moUIPatientService.DeletePatient(loPatient);
            var loPatientList = this.moUIPatientService.GetAllPatients();
            this.PatientsCollection = null;
            this.PatientsCollection = new cModelSorter<cPatientPresenter>(loPatientList, new cNoSortingComparer());
            this.RaisePropertyChanged("PatientsCollection");
            // Compares against the active patient captured before deletion. If the deleted patient
            // was active, the patient page is told to switch to NullPatient.
            if (loCurrentPatient.Patient.Id == loPatient.Id)
            {
                Messenger.Default.Send<cNotifyPatientPageToChangePatientTo>(new cNotifyPatientPageToChangePatientTo() { PatientPresenter = this.moUIPatientService.NullPatient});
            }
        }

        /// <summary>
        /// Confirms deleting the patient.
        /// </summary>
        /// <returns>true, if the deletion is confirmed</returns>
        private bool ConfirmDeletePatient()
        {
            // The confirmation text names the selected row's patient, which the guard above has
            // matched to poPatient.
            string lcMessageContent = string.Format(MylifeTranslation.AreYouSureYouWantToDeletePatientX, this.SelectedObject.Model.PatientNameWithBirthDate);
            return this.moMessageService.DisplayMessage(MylifeTranslation.ConfirmDelete, lcMessageContent, TypeOfMessage.Question, true);
        }

        public cModelSorter<cPatientPresenter> PatientsCollection { get; private set; }

        public cPositionModel<cPatientPresenter> SelectedObject
        {
            get
            {
                return this.moSelectedObject;
            }

            set
            {
                // MvvmLight's Set raises notification only when the value changes; the next line
                // raises it again on every assignment.
                base.Set(() => this.SelectedObject, ref this.moSelectedObject, value);
                this.RaisePropertyChanged("SelectedObject");
            }
        }

        public cPatientListHeaderControl GridHeaderSettings
        {
            get
            {
                return this.moGridHeaderSettings;
            }

            set
            {
                this.moGridHeaderSettings = value;
            }
        }


        /// <summary>
        /// Selects the patient action.
        /// </summary>
        private void SelectPatientAction()
        {
            if (this.SelectedObject == null)
            {
                return;
            }
            // The switch is requested before navigating to the dashboard. The audit entry is
            // written afterwards, using the same selected row.
            this.moUIPatientService.ChangePatient(this.SelectedObject.Model);
            Messenger.Default.Send<cNavigateToViewModelMessage>(new cNavigateToViewModelMessage() { GoToViewModel = typeof(cDashboardPage) });
            if (this.SelectedObject != null && this.SelectedObject.Model.Patient != null)
            {
                this.moAuditLogService.AddActivity(cActivity.GetActivityFromPatient(this.SelectedObject.Model.Patient, eActivities.SelectedPatient, ""));
            }
           
        }

        /// <summary>
        /// Gets or sets the table setup.
        /// </summary>
        /// <value>The table setup.</value>
        public cTableSetup TableSetup
        {
            get
            {
                return this.moTableSetup;
            }

            set
            {
                this.moTableSetup = value;
            }
        }

        public System.Action<cTableSetup> SetTableSetup { get; set; }

        public System.Func<cTableSetup> GetTableSEtup { get; set; }

        public void PerformSorting(object sender, DataGridColumn poColumn)
        {
            // The comparer is built from the clicked column's sort direction and name. A new
            // sorter is then built over the same presenters with that comparer and replaces the
            // collection.
            cPatientListSortingComparer loSortingComparer = new cPatientListSortingComparer(poColumn.GetMylifeSortDirection(), poColumn.GetName());
            this.PatientsCollection.SetSortComparer(loSortingComparer);
            IEnumerable<cPatientPresenter> loList = this.PatientsCollection.Select(loPatient => loPatient.Model);
            this.PatientsCollection = new cModelSorter<cPatientPresenter>(loList, loSortingComparer);
            this.RaisePropertyChanged("PatientsCollection");
        }

        /// <summary>
        /// Request to select a patient has been issued.
        /// </summary>
        public void SelectPatientRequest()
        {
            if (!this.moUIPatientService.IsPatientChangeAvailable())
            {
                return;
            }
            this.SelectPatientAction();
        }

        
        #region overridden viewmodel methodes
        /// <summary>
        /// Applies the stored layout to the grid once the view has loaded.
        /// </summary>
        protected override void OnViewLoaded()
        {
           
            this.SetTableSetup?.Invoke(this.TableSetup);

          
        }
        #endregion



        /// <summary>
        /// The patientlist might be changed after editing or deleting a patient. Therfore we can not get a cached list from the PatientCollection but
        /// need to receive the changed list directly from the patientservice.
        /// </summary>
        ///
        public void RefreshLocalData()
        {
            // Fetched fresh from the service so that edits and deletions are reflected; any
            // sorting is reset.
            var loPatientList = this.moUIPatientService.GetAllPatients();
            this.PatientsCollection = new cModelSorter<cPatientPresenter>(loPatientList, new cNoSortingComparer());
            this.RaisePropertyChanged("PatientsCollection");

            if (this.PatientsCollection != null)
            {
                cPatientPresenter loActivePatient = this.moUIPatientService.GetActivePatient();
                // The row is preselected only when a real patient is active and administration is
                // enabled. FirstOrDefault yields null when that patient is not in the list, which
                // clears the selection.
                if (loActivePatient.Patient.Id != this.moUIPatientService.NullPatient.Patient.Id &&
                    this.moExecutionContext.GetUserPreferences().AdministrationEnabled)
                {
                    this.SelectedObject =
                        this.PatientsCollection.Where(loPatient => loPatient.Model.Patient.Id.Equals(loActivePatient.Patient.Id))
                            .FirstOrDefault();
                }
            }
            this.RaisePropertyChanged("AllItemsHeight");
        }

     
        /// <summary>
        /// A patient is blocked only when it is the active patient and the service currently
        /// disallows patient changes; any other patient passes.
        /// </summary>
        private bool IsSelectedPatientBlocked(Guid poPatientID)
        {
            if (poPatientID == this.moUIPatientService.GetActivePatient().PatientId && !this.moUIPatientService.IsPatientChangeAvailable())
            {
                return true;
            }
            return false;
        }
    }
}
