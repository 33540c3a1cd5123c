/*
 * Hosts the settings area for one selected patient. It keeps the current cPatientPresenter and
 * swaps CurrentView between a summary and the edit controls according to an ePatientSettingsViews
 * value. SetView is the single point where views change: the public navigate commands, the
 * summary's edit commands, and the children's save and cancel callbacks all lead into it. When a
 * child saves, it reports the updated cPatient through NavigateWithUpdatedPatientRequested, which
 * rebuilds the presenter before switching, so the next view is built from the saved data. Choosing
 * PatientList, or cancelling an add in clinic mode, leaves this area through moRequestNavigation
 * instead of building a view.
 */
using GalaSoft.MvvmLight.Command;
using NodaTime;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.CommonUI.ViewModels.Pages;
using Valrolin.mylife.Client.Entities.BoluscalcSettings;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Tools;
using System;
using System.Windows.Input;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Controls
{
    public class cPatientSettingsPatientSelected : cViewModelBase
    {
        /// <summary>
        /// Every service is stored before SetView runs, because SetView reads them to build the
        /// first view. IsClinicMode is taken once from the user preferences' AdministrationEnabled
        /// flag and is not refreshed later.
        /// </summary>
        public cPatientSettingsPatientSelected(cLanguageService poLanguageService,
                                               ePatientSettingsViews peSelectedView,
                                               cPatientPresenter poPatientPresenter,
                                               iFormatting poFormatting,
                                               IExecutionContext poExecutionContext,
                                               IPatientService poPatientService,
                                               iDeviceService poDeviceService,
                                               iUIPatientService poUIPatientService,
                                               IAuditLogService poAuditLogService,
                                               cDateTimeService poDateTimeSErvice,
                                               iMessageService poMessageService,
                                               iUIDeviceImportService poUIDeviceImportService,
                                               Instant? pdtConfirmationTimeStamp,
                                               Action<ePatientSettingsViews, cPatient> poRequestNavigation) : base(poLanguageService)
        {
            moUIDeviceImportService = poUIDeviceImportService;
            mdtConfirmationTimeStamp = pdtConfirmationTimeStamp;
            moDateTimeSErvice = poDateTimeSErvice;
            moRequestNavigation = poRequestNavigation;

            gk = poLanguageService;
            moFormatting = poFormatting;
            moExecutionContext = poExecutionContext;
            moDeviceService = poDeviceService;
            moMessgeService = poMessageService;
            moPatientService = poPatientService;
            moUIPatientService = poUIPatientService;
            moAuditLogService = poAuditLogService;

            // Starting presenter. SetView reads it for every child it builds, and both
            // UpdatePatient and NavigateWithUpdatedPatientRequested replace it.
            moCurrentPatient = poPatientPresenter;

            IsClinicMode = moExecutionContext.GetUserPreferences().AdministrationEnabled;
            SetView(peSelectedView);
        }

        private cPatientPresenter moCurrentPatient;
        private iFormatting moFormatting;
        private IExecutionContext moExecutionContext;
        private iDeviceService moDeviceService;
        private IPatientService moPatientService;
        private iUIPatientService moUIPatientService;
        private IAuditLogService moAuditLogService;
        /// <summary>
        /// Callback to the owner. Only the PatientList case and a clinic-mode add cancel use it,
        /// and both pass a cPatient for the owner to act on.
        /// </summary>
        private Action<ePatientSettingsViews, cPatient> moRequestNavigation;
        private ePatientSettingsViews meSelectedView;
        private iMessageService moMessgeService;
        private cDateTimeService moDateTimeSErvice;
        private Instant? mdtConfirmationTimeStamp;
        private iUIDeviceImportService moUIDeviceImportService;
        private bool mbIsClinicMode;

        /// <summary>
        /// Replaces the presenter that later SetView calls use. Only the therapy editor receives
        /// the new data immediately; any other displayed control keeps the patient it was built
        /// with until the view is rebuilt.
        /// </summary>
        public void UpdatePatient(cPatientPresenter poPatientPresenter)
        {
            this.moCurrentPatient = poPatientPresenter;

            // The cast relies on SetView always pairing EditPatientTherapy with a
            // cEditPatientTherapyControl in CurrentView. SetView assigns both in the same call, so
            // the pair stays consistent.
            if (this.meSelectedView == ePatientSettingsViews.EditPatientTherapy)
            {
                ((cEditPatientTherapyControl)this.moCurrentView).UpdatePatientData(poPatientPresenter);
            }
        }

        public bool IsClinicMode
        {
            get { return mbIsClinicMode; }
            set
            {
                mbIsClinicMode = value;

                this.RaisePropertyChanged(nameof(IsClinicMode));
            }
        }

        /// <summary>
        /// Bound by the view as the content area. Within this class only SetView assigns it.
        /// </summary>
        private cViewModelBase moCurrentView;
        public cViewModelBase CurrentView
        {
            get { return moCurrentView; }
            set
            {
                moCurrentView = value;

                this.RaisePropertyChanged(nameof(CurrentView));
            }
        }

        /// <summary>
        /// Records which view is active. CancelAction, UpdatePatient and the converters read this
        /// value, so it must match CurrentView.
        /// </summary>
        public ePatientSettingsViews SelectedView
        {
            get { return meSelectedView; }
            set
            {
                meSelectedView = value;

                this.RaisePropertyChanged(nameof(SelectedView));
            }
        }

        /// <summary>
        /// Builds a fresh child control for the requested view and records the choice. A request
        /// equal to the current view returns early, so the existing control instance is kept and
        /// not rebuilt. A request for EditPatientData while AddPatient is active is also ignored,
        /// so the add form stays in place. For example, when an add form saves and requests
        /// EditPatientData, the presenter is updated but the add form remains on screen.
        /// </summary>
        private void SetView(ePatientSettingsViews peSelectedView)
        {
            if (this.SelectedView == peSelectedView ||
                ((this.SelectedView == ePatientSettingsViews.AddPatient) && peSelectedView == ePatientSettingsViews.EditPatientData))
            {
                return;
            }

            switch (peSelectedView)
            {
                case ePatientSettingsViews.Overall:

                    // Loads the bolus calculation settings by patient id on every switch to
                    // Overall. Their individual fields are then passed to cPatientViewControl.
                    cBoluscalcSettings loBoluscalcSettings = this.moPatientService.GetBoluscalcSettings(this.moCurrentPatient.Patient.Id);



                    cPatientViewControl loPatientViewModel = new cPatientViewControl(this.moFormatting,
                        this.moCurrentPatient,
                        this.moExecutionContext.GetUserPreferences().PreferredBloodGlucoseUnit,
                        this.moExecutionContext.GetUserPreferences(),
                        this.moDeviceService.GetDeviceTypes(),
                        loBoluscalcSettings.MinimumBGForCalculationInMgPerDL,
                        loBoluscalcSettings.MaxBolusInU,
                        loBoluscalcSettings.DurationOfInsulinActivityInMinutes,
                        loBoluscalcSettings.UseSuggestedBolus,
                        loBoluscalcSettings.ICRatio,
                        loBoluscalcSettings.TargetBG,
                        loBoluscalcSettings.CorrectionFactor);

                    // The summary's edit commands come back through NavigationRequested into this
                    // SetView, so they obey the same early-return rules.
                    cPatientSettingsOverallView loCurrentView = new cPatientSettingsOverallView(this.gk,
                                                    loPatientViewModel,
                                                    eView => NavigationRequested(eView));

                    CurrentView = loCurrentView;
                    break;

                // AddPatient and EditPatientData build the same control with identical arguments.
                // They differ only in the SelectedView value recorded below, which CancelAction
                // and the converters test.
                case ePatientSettingsViews.AddPatient:

                    cEditPatientControl loAddPatient = new cEditPatientControl(this.moMessgeService,
                                                                                     this.gk,
                                                                                     this.moExecutionContext,
                                                                                     this.moDateTimeSErvice,
                                                                                     this.moCurrentPatient.Patient,
                                                                                     this.moAuditLogService,
                                                                                     this.mdtConfirmationTimeStamp,
                                                                                     this.moUIPatientService,
                                                                                     this.moFormatting,
                                                                                     (eView, poUpdatedPatient) => NavigateWithUpdatedPatientRequested(eView, poUpdatedPatient),
                                                                                     () => CancelAction());

                    CurrentView = loAddPatient;
                    break;

                case ePatientSettingsViews.EditPatientData:

                    cEditPatientControl loEditPatient = new cEditPatientControl(this.moMessgeService,
                                                                                     this.gk,
                                                                                     this.moExecutionContext,
                                                                                     this.moDateTimeSErvice,
                                                                                     this.moCurrentPatient.Patient,
                                                                                     this.moAuditLogService,
                                                                                     this.mdtConfirmationTimeStamp,
                                                                                     this.moUIPatientService,
                                                                                     this.moFormatting,
                                                                                    (eView, poUpdatedPatient) => NavigateWithUpdatedPatientRequested(eView, poUpdatedPatient),
                                                                                     () => CancelAction());

                    CurrentView = loEditPatient;
                    break;

                case ePatientSettingsViews.EditPatientTherapy:

                    // Device types are fetched from the device service each time this editor is
                    // built, not cached.
                    cEditPatientTherapyControl loEditPatientTherapy = new cEditPatientTherapyControl(this.gk,
                                                                        this.moCurrentPatient.Patient,
                                                                        this.moDateTimeSErvice,
                                                                        this.moDeviceService.GetDeviceTypes(),
                                                                        this.moAuditLogService,
                                                                        this.moMessgeService,
                                                                        this.moUIPatientService,
                                                                        this.moDeviceService,
                                                                        this.moFormatting,
                                                                        this.moUIDeviceImportService,
                                                                        () => CancelAction(),
                                                                        (eView, poUpdatedPatient) => NavigateWithUpdatedPatientRequested(eView, poUpdatedPatient));

                    CurrentView = loEditPatientTherapy;
                    break;

                case ePatientSettingsViews.EditBloodGlucoseSettings:
                    // Edits the patient profile's blood glucose settings. It uses the preferred
                    // unit and time format read from the user preferences at the moment the view
                    // is built.
                    var loEditPatientProfile = new cEditPatientProfileControl(this.moFormatting,
                                                                               this.moCurrentPatient.Patient.PatientProfile,
                                                                               this.moExecutionContext.GetUserPreferences().PreferredBloodGlucoseUnit,
                                                                               this.moExecutionContext.GetUserPreferences().PreferredTimeFormat,
                                                                               this.gk,
                                                                               this.moAuditLogService,
                                                                               this.moCurrentPatient.Patient,
                                                                               true,
                                                                               this.moUIPatientService,
                                                                               this.moExecutionContext,
                                                                               () => CancelAction(),
                                                                               (eView, poUpdatedPatient) => NavigateWithUpdatedPatientRequested(eView, poUpdatedPatient));

                    CurrentView = loEditPatientProfile;
                    break;

                // No view is built here. CurrentView keeps the previous control while SelectedView
                // becomes PatientList, and the owner is asked to navigate away with the current
                // patient.
                case ePatientSettingsViews.PatientList:
                    this.moRequestNavigation?.Invoke(ePatientSettingsViews.PatientList, this.moCurrentPatient.Patient);
                    break;


                // Any other value changes nothing on screen but is still recorded in SelectedView
                // below.
                default:
                    break;
            }

            // SelectedView is assigned after CurrentView, so bindings on SelectedView update only
            // once the new content is in place. The early return above skips this line.
            this.SelectedView = peSelectedView;
        }

        /// <summary>
        /// When an add is cancelled in clinic mode, the user returns to the patient list with the
        /// NullPatient presenter's patient instead of an empty summary. Every other cancel returns
        /// to Overall, built from moCurrentPatient; for example, cancelling an add outside clinic
        /// mode shows the summary of the current presenter.
        /// </summary>
        private void CancelAction()
        {
            if (this.IsClinicMode && this.meSelectedView == ePatientSettingsViews.AddPatient)
            {
                this.moRequestNavigation?.Invoke(ePatientSettingsViews.PatientList, this.moUIPatientService.NullPatient.Patient);
                return;
            }

            this.SetView(ePatientSettingsViews.Overall);
        }

        #region CommandHandling

        /// <summary>
        /// Each navigate command is created lazily and calls SetView with a fixed target. Invoking
        /// the command for the view already shown therefore does nothing.
        /// </summary>
        private ICommand moNavigateToPatientListCommand;
        public ICommand NavigateToPatientListCommand
        {
            get
            {
                if (moNavigateToPatientListCommand == null)
                {
                    moNavigateToPatientListCommand = new RelayCommand(() =>
                    {
                        SetView(ePatientSettingsViews.PatientList);
                    });
                }

                return moNavigateToPatientListCommand;
            }
        }

        private ICommand moNavigateToPatientViewCommand;
        public ICommand NavigateToPatientViewCommand
        {
            get
            {
                if (moNavigateToPatientViewCommand == null)
                {
                    moNavigateToPatientViewCommand = new RelayCommand(() =>
                    {
                        SetView(ePatientSettingsViews.Overall);
                    });
                }

                return moNavigateToPatientViewCommand;
            }
        }

        private ICommand moNavigateToPatientEditCommand;
        public ICommand NavigateToPatientEditCommand
        {
            get
            {
                if (moNavigateToPatientEditCommand == null)
                {
                    moNavigateToPatientEditCommand = new RelayCommand(() =>
                    {
                        SetView(ePatientSettingsViews.EditPatientData);
                    });
                }

                return moNavigateToPatientEditCommand;
            }
        }

        private ICommand moNavigateToPatientTherapyCommand;
        public ICommand NavigateToPatientTherapyCommand
        {
            get
            {
                if (moNavigateToPatientTherapyCommand == null)
                {
                    moNavigateToPatientTherapyCommand = new RelayCommand(() =>
                    {
                        SetView(ePatientSettingsViews.EditPatientTherapy);
                    });
                }

                return moNavigateToPatientTherapyCommand;
            }
        }

        private ICommand moNavigateToPatientBloodGlucoseCommand;
        public ICommand NavigateToPatientBloodGlucoseCommand
        {
            get
            {
                if (moNavigateToPatientBloodGlucoseCommand == null)
                {
                    moNavigateToPatientBloodGlucoseCommand = new RelayCommand(() =>
                    {
                        SetView(ePatientSettingsViews.EditBloodGlucoseSettings);
                    });
                }

                return moNavigateToPatientBloodGlucoseCommand;
            }
        }

        /// <summary>
        /// Wraps the saved patient in a new presenter, with device types fetched again, before
        /// switching views. If the requested view is already active, only the presenter changes and
        /// the displayed control is not rebuilt.
        /// </summary>
        private void NavigateWithUpdatedPatientRequested(ePatientSettingsViews peRequestetdView, cPatient poUpdatedPatient)
        {
            moCurrentPatient = new cPatientPresenter(poUpdatedPatient, moFormatting, moDeviceService.GetDeviceTypes());
            SetView(peRequestetdView);
        }
        /// <summary>
        /// Adapts the summary's one-argument callback to SetView and leaves the presenter
        /// unchanged.
        /// </summary>
        private void NavigationRequested(ePatientSettingsViews peRequestedView)
        {
            this.SetView(peRequestedView);
        }
        #endregion
    }
}
