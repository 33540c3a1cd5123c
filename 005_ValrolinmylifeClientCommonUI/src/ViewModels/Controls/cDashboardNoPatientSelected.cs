/*
 * Backs the dashboard shown while no patient is chosen. It lists the last five selected patients
 * and offers commands to open one, go to the patient list, add a patient or import a device. A
 * patient is opened either by a double click or through the id from the search control, and both
 * paths go through the patient service's ChangePatient. The double click path then sends a
 * navigation message to the dashboard page through the MvvmLight default Messenger and writes a
 * SelectedPatient audit entry.
 */
using System;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Valrolin.mylife.Client.CommonUI.Code;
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

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Controls
{
    public class cDashboardNoPatientSelected : cViewModelBase
    {
        #region attributes

        private iUIPatientService moUIPatientService;
        private IAuditLogService moAuditlogService;
        private cModelSorter<cPatientPresenter> mcolPatients;
        private ICommand moMouseDoubleClickCommand;
        private ICommand moGoToPatientsList;
        private ICommand moAddPatientCommand;
        private ICommand moAddDeviceCommand;
        /// <summary>
        /// Holds the row from the last double click; SelectPatientAction reads it.
        /// </summary>
        private cPositionModel<cPatientPresenter> SelectedObject;
        private Guid mtFoundPatientIdFromSearchControl;
        private iUIDeviceImportService moUIDeviceImportService;
        private iMessageService moMessageService;

        #endregion

        #region cTor
        /// <summary>
        /// Leaves every service null, so the commands, the patient lookup and
        /// AddDeviceButtonVisible need the full constructor.
        /// </summary>
        public cDashboardNoPatientSelected() { }
        public cDashboardNoPatientSelected(cLanguageService poLanguageService,
            iUIPatientService poUIPatientService,
            IAuditLogService poAuditlogService,
            iUIDeviceImportService poUIDeviceImportService,
            iMessageService poMessageService) : base(poLanguageService)
        {
            moUIPatientService = poUIPatientService;
            moAuditlogService = poAuditlogService;

            // The patient list is loaded once here and is not reloaded by this class's own
            // methods.
            var tcolPatient = moUIPatientService.GetLastXSelectedPatients(5);
            mcolPatients = new cModelSorter<cPatientPresenter>(tcolPatient, new cNoSortingComparer());

            moUIDeviceImportService = poUIDeviceImportService;
            moMessageService = poMessageService;
        }

        #endregion

        #region properties

        public cModelSorter<cPatientPresenter> Patients
        {
            get
            {
                return mcolPatients;
            }
            set
            {
                Set("Patients", ref mcolPatients, value);
                RaisePropertyChanged("Patients");
            }
        }

        public ICommand MouseDoubleClickCommand
        {
            get
            {
                // The command is built on first read and cached, so the view always binds the same
                // command instance; the other commands follow the same pattern.
                if (moMouseDoubleClickCommand == null)
                {
                    moMouseDoubleClickCommand = new RelayCommand<cPositionModel<cPatientPresenter>>((tcItem) =>
                    {
                        //Check change patient availability
                        if (!moUIPatientService.IsPatientChangeAvailable())
                        {
                            return;
                        }

                        SelectedObject = tcItem;
                        SelectPatientAction();
                    });
                }
                return moMouseDoubleClickCommand;
            }
        }

        public ICommand GoToPatientsList
        {
            get
            {
                if (moGoToPatientsList == null)
                {
                    moGoToPatientsList = new RelayCommand(() =>
                    {
                        // Asks for the patient page with its patient list sub view; the add
                        // patient command below differs only in the sub view.
                        Messenger.Default.Send(new cNavigateToViewModelMessage()
                        {
                            GoToViewModel = typeof(cPatientPage),
                            SubView = SubViews.Patient_PatientList
                        });
                    });
                }
                return moGoToPatientsList;
            }
        }

        public ICommand AddPatientCommand
        {
            get
            {
                if (moAddPatientCommand == null)
                {
                    moAddPatientCommand = new RelayCommand(() =>
                    {
                        Messenger.Default.Send(new cNavigateToViewModelMessage()
                        {
                            GoToViewModel = typeof(cPatientPage),
                            SubView = SubViews.Patient_AddPatient
                        });
                    });
                }
                return moAddPatientCommand;
            }
        }

        public ICommand AddDeviceCommand
        {
            get
            {
                if(moAddDeviceCommand == null)
                {
                    moAddDeviceCommand = new RelayCommand(() =>
                    {
                        // Opens the device import dialog and hands it the import service this view
                        // model was built with.
                        moMessageService.DeviceImportDialog(moUIDeviceImportService);
                    });
                }
                return moAddDeviceCommand;
            }
        }

        public iUIPatientService UIPatientService
        {
            get
            {
                return moUIPatientService;
            }
            private set
            {
                moUIPatientService = value;
            }
        }

        public Guid FoundPatientIdFromSearchControl
        {
            get
            {
                return mtFoundPatientIdFromSearchControl;
            }
            set
            {
                mtFoundPatientIdFromSearchControl = value;

                // Guid.Empty stands for no search result and leaves the active patient as it is.
                // Any other id switches the patient, which can change whether the add device
                // button shows.
                if (mtFoundPatientIdFromSearchControl != Guid.Empty)
                {
                    ChangePatient(mtFoundPatientIdFromSearchControl);
                    RaisePropertyChanged("AddDeviceButtonVisible");
                }

                RaisePropertyChanged("FoundPatientIdFromSearchControl");
            }
        }

        public bool AddDeviceButtonVisible
        {
            get
            {
                // The button is hidden exactly when the active patient has the same Id as the
                // service's NullPatient, that is, while no real patient is active.
                return moUIPatientService.GetActivePatient().Patient.Id == moUIPatientService.NullPatient.Patient.Id ? false : true;
            }
        }

        #endregion

        #region private methods
        private void ChangePatient(Guid ptPatientId)
        {
            // Searches all patients, not only the five listed, so any id from the search control
            // can be opened.
            cPatientPresenter loPresenter = moUIPatientService.GetAllPatients().Where(patient => patient.Patient.Id == ptPatientId).First();

            if (loPresenter != null)
            {
                // Compares instances, not ids: the service is told to change only when the found
                // presenter is a different object from the active one.
                if (ReferenceEquals(moUIPatientService.GetActivePatient(), loPresenter) == false)
                {
                    moUIPatientService.ChangePatient(loPresenter);
                }
            }
        }

        private void SelectPatientAction()
        {
            if (SelectedObject == null)
            {
                return;
            }

            moUIPatientService.ChangePatient(SelectedObject.Model);

            Messenger.Default.Send(new cNavigateToViewModelMessage()
            {
                GoToViewModel = typeof(cDashboardPage),
            });

            // The audit entry is written only when the presenter carries a patient entity, and by
            // then the patient change and the navigation have already happened.
            if (SelectedObject != null && SelectedObject.Model.Patient != null)
            {
                moAuditlogService.AddActivity(cActivity.GetActivityFromPatient(SelectedObject.Model.Patient, eActivities.SelectedPatient));
            }
        }
        #endregion
    }
}
