/*
 * Runs the dashboard page, which shows one of two child view models depending on whether a real
 * patient is active, and starts background work when the page is built. The constructor stores
 * services and subscribes to active-patient changes. It then deletes .msi files, starts cloud
 * update handling, may start a patient list sync and block on it, and migrates one nutrition unit
 * preference. SetView alone builds, reuses or drops the child view models and publishes
 * SelectedView and CurrentView; the patient-change handler, the import handler and OnViewLoaded
 * all route through it. The converter turns SelectedView into a bool for each child view's
 * binding.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Data;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.Messages;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
using Valrolin.mylife.Client.CommonUI.ViewModels.Controls;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.CommonUI.ViewModels.Reports;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Pages
{
    /// <summary>
    /// Page view model whose visible content is whichever child view model SetView last assigned to
    /// CurrentView; the base class receives the language, formatting, patient and filter services.
    /// </summary>
    public class cDashboardPage : cPageViewModelBase
    {
        #region Members

        /// <summary>
        /// Child used while a patient is active; it is null while the other view is shown or after
        /// the page closes, and SetView recreates it on demand.
        /// </summary>
        private cDashboardPatientSelected moPatientSelectedViewModel;

        /// <summary>
        /// Child used when no patient is active; like the patient child, it is nulled by SetView
        /// and BeforePageIsClosed and rebuilt on the next switch.
        /// </summary>
        private cDashboardNoPatientSelected moNoPatientSelectedViewModel;

        private readonly cDashboardSuccessReport moDashboardSuccessReport;

        private readonly cDateTimeService moDateTimeService;

        private readonly IExecutionContext moExecutionContext;

        private readonly iMessageService moMessagingService;

        private IAuditLogService moAuditlogService;

        private iApplicationService moApplicationService;

        private cOnlineServiceWrapper moOnlineServiceWrapper;

        private iEventService moEventService;

        private iUIDateSelectionService moUIDateSelectionService;

        private RelayCommand moGoToPatientSelectedViewCommand;

        private RelayCommand moGoToNoPatientSelectedViewCommand;

        private iUIDeviceImportService moUIDeviceImportService;

        private iUIFilterSelectorService moUIFilterService;

        private iUIChartAndStatisticsDataService moUIChartAndStatisticsDataService;

        private iUISynchService moUISynchService;

        #endregion

        #region Properties

        /// <summary>
        /// Backing field read by DashboardPageViewToVisibilityConverter to decide which child view
        /// is visible.
        /// </summary>
        private eDashboardPage meSelectedView;
        public eDashboardPage SelectedView
        {
            get { return meSelectedView; }
            // The MvvmLight Set raises PropertyChanged only when the value actually differs, so
            // repeated SetView calls for the same view do not notify bindings.
            set { Set(nameof(SelectedView), ref meSelectedView, value); }
        }

        private iUIPatientService moUIPatientService;
        private cViewModelBase moCurrentView;
        /// <summary>
        /// Unlike SelectedView, the setter raises PropertyChanged on every assignment, even when
        /// the same instance is assigned again.
        /// </summary>
        public cViewModelBase CurrentView
        {
            get { return moCurrentView; }
            set
            {
                moCurrentView = value;
                RaisePropertyChanged(nameof(CurrentView));
            }
        }

        public System.Windows.Input.ICommand GoToPatientSelectedViewCommand
        {
            get
            {
                // The command is created lazily on first access and cached, so every binding
                // shares one instance.
                if (moGoToPatientSelectedViewCommand == null)
                {
                    moGoToPatientSelectedViewCommand = new RelayCommand(GoToPatientSelectedView);
                }
                return moGoToPatientSelectedViewCommand;
            }
        }

        public System.Windows.Input.ICommand GoToNoPatientSelectedViewCommand
        {
            get
            {
                // Same lazy creation as the patient command, targeting the no-patient view.
                if (moGoToNoPatientSelectedViewCommand == null)
                {
                    moGoToNoPatientSelectedViewCommand = new RelayCommand(GoToNoPatientSelectedView);
                }
                return moGoToNoPatientSelectedViewCommand;
            }
        }


        #endregion

        #region Methods

        private void GoToPatientSelectedView()
        {
            SetView(eDashboardPage.PatientSelected);
        }

        private void GoToNoPatientSelectedView()
        {
            SetView(eDashboardPage.NoPatientSelected);
        }


        /// <summary>
        /// Switching views drops the reference to the other view model, so switching back builds a
        /// new one. The patient view model is reused while it stays
        /// selected, but UpdateData runs on every call.
        /// </summary>
        private void SetView(eDashboardPage peDashboardPage)
        {
            aLogger.LogDebug(this, "View for dashboard is set to " + (peDashboardPage == eDashboardPage.PatientSelected ? "patient selected" : "no patient selected"));
            if (peDashboardPage == eDashboardPage.PatientSelected)
            {
                // The other child is dropped first, so at most one child view model is held at any
                // time.
                moNoPatientSelectedViewModel = null;
                if (moPatientSelectedViewModel == null)
                {
                    // Only the patient child receives the success report, date, chart and
                    // statistics, filter and sync services; it is built once per stay in this
                    // view.
                    moPatientSelectedViewModel = new cDashboardPatientSelected(LanguageService, Formatting, moUIPatientService, moEventService, moUIDateSelectionService, moDateTimeService, moDashboardSuccessReport, moExecutionContext,
                        moUIFilterService, moUIChartAndStatisticsDataService, moUISynchService);
                }
                // Runs even on a reused instance, so a patient change while already in this view
                // still reloads the data.
                moPatientSelectedViewModel.UpdateData();
                SelectedView = eDashboardPage.PatientSelected;
                CurrentView = moPatientSelectedViewModel;
            }
            else
            {
                moPatientSelectedViewModel = null;
                if (moNoPatientSelectedViewModel == null)
                {
                    // The no-patient child gets the audit log, device import and messaging
                    // services instead of the chart and sync services.
                    moNoPatientSelectedViewModel = new cDashboardNoPatientSelected(LanguageService, moUIPatientService, moAuditlogService, moUIDeviceImportService, moMessagingService);
                }
                SelectedView = eDashboardPage.NoPatientSelected;
                CurrentView = moNoPatientSelectedViewModel;
            }
            aLogger.LogDebug(this, "Setting the View for dashboard page has been finished.");
        }
        #endregion

        #region Constructor

        /// <summary>
        /// This function is called after the login and after the localization page.
        /// We will populate our app specific data on this point
        /// </summary>
        public cDashboardPage(
            iUIFilterSelectorService poFilterSElector,
                              cLanguageService poLanguageService,
                              cDateTimeService poDateTimeService,
                              cDashboardSuccessReport poDashboardSuccessReport,
                              iFormatting poFormatting,
                              IExecutionContext poExecutionContext,
                              iMessageService poMessagingService,
                              cOnlineServiceWrapper poOnlineServiceWrapper,
                              IAuditLogService poAuditlogService,
                              iApplicationService poApplicationService,
                              iEventService poEventService,
                              iUIPatientService poUIPatientService,
                              iUIDateSelectionService poUIDateSelectionService,
                              iUIDeviceImportService poUIDeviceImportService,
                              IOnlineService poOnlineService,
                              iUIChartAndStatisticsDataService poUIChartAndStatisticsDataService,
                              iUISynchService poUISynchService,
                              iUINetworkFacade poUINetworkFacade)
            : base(poLanguageService, poFormatting, poUIPatientService, poFilterSElector)
        {
            moUIDeviceImportService = poUIDeviceImportService;
            moEventService = poEventService;
            moDateTimeService = poDateTimeService;
            moAuditlogService = poAuditlogService;
            moUIPatientService = poUIPatientService;
            moDateTimeService = poDateTimeService;
            moUIDateSelectionService = poUIDateSelectionService;
            moDashboardSuccessReport = poDashboardSuccessReport;
            moExecutionContext = poExecutionContext;
            moMessagingService = poMessagingService;
            moUIChartAndStatisticsDataService = poUIChartAndStatisticsDataService;
            moUISynchService = poUISynchService;

            // Every active-patient change is routed to SetView; the choice depends on whether the
            // new patient's Id is Guid.Empty.
            moUIPatientService.ActivePatientChanged += MoUIPatientService_ActivePatientChanged;


            moOnlineServiceWrapper = poOnlineServiceWrapper;
            moUIFilterService = poFilterSElector;
            moApplicationService = poApplicationService;

            // Runs synchronously during construction, before cloud updates or any patient sync are
            // started.
            DeleteOldMSIFiles(moApplicationService);
            // The cloud update task is handed to RunTaskWithExceptionHandling without being
            // awaited, so construction continues immediately.
            cMisc.RunTaskWithExceptionHandling(this, moUISynchService.HandleCloudUpdates());

            // True only in administration mode, and there only when no startup patient GUID was
            // given or that patient already exists locally; the flag is passed on to
            // SynchronizePatientList.
            bool lbUIDisplayCanBeFinedWithoutNeedForWaitingForTheCompletionOfSync = CheckIfUICanBeDisplayedWithoutWaitingForSyncToComplete();
            Task tStartSynch = null;
            cUserPreferences userPreferences = moExecutionContext.GetUserPreferences();

            // The sync task is kept so the end of the constructor can wait on it; when the
            // preconditions fail it stays null.
            if (PreconditionsForPatientSyncValid(userPreferences, poUINetworkFacade, moUIPatientService))
            {
                tStartSynch = moUISynchService.SynchronizePatientList(
                    lbUIDisplayCanBeFinedWithoutNeedForWaitingForTheCompletionOfSync);
            }


            // A stored BreadUnit preference is rewritten to BE and saved, and the user is
            // informed; the saved value is BE, so the next start skips this branch.
            if (userPreferences.PreferredNutritionUnit == eNutritionUnit.BreadUnit)
            {
                userPreferences.PreferredNutritionUnit = eNutritionUnit.BE;
                moExecutionContext.UpdateUserPreferencesTo(userPreferences, false);
                moMessagingService.DisplayMessage(string.Empty, MylifeTranslationDesigner.GetString("NoBEUnitAvailable"), TypeOfMessage.Information);
            }
            // Blocks the constructing thread up to ten minutes for the patient sync; a null task
            // skips the wait, a timeout leaves the sync running, and a faulted sync rethrows here
            // as an AggregateException.
            tStartSynch?.Wait(TimeSpan.FromMinutes(10));
        }

        /// <summary>
        /// Returns false only when offline, outside administration mode and with at least one local
        /// patient. Example: offline, administration off, zero patients gives true, so the sync is
        /// still attempted when no patient exists locally.
        /// </summary>
        private bool PreconditionsForPatientSyncValid(cUserPreferences poUserPreferences,
            iUINetworkFacade poUINetworkFacade, iUIPatientService poUIPatientService)
        {
            // Because of short-circuit evaluation, the patient list is only read when the machine
            // is offline and administration is disabled.
            if (!poUINetworkFacade.IsConnectedToInternet && !poUserPreferences.AdministrationEnabled && poUIPatientService.GetAllPatients().Any())
            {
                // currently no data synchro possible, since we cannot do anything usefull, we should't display errormessages
                return false;
            }

            return true;
        }

        /// <summary>
        /// Outside administration mode this is always false, so the constructor's sync call gets
        /// false. Example: administration on, a startup GUID set, and no local patient with that
        /// OnlineId gives false.
        /// </summary>
        private bool CheckIfUICanBeDisplayedWithoutWaitingForSyncToComplete()
        {
            if (moExecutionContext.GetUserPreferences().AdministrationEnabled)
            {
                if (cMylifeProtocolParser.STARTUP_PATIENT_ONLINE_GUID != Guid.Empty)
                {
                    //If a patient ID was provided we need to sync all patients to find out if we already have that patient
                    return moUIPatientService.GetAllPatients().Any(loPatient =>
                        loPatient.Patient.OnlineId ==
                        cMylifeProtocolParser.STARTUP_PATIENT_ONLINE_GUID);
                }

                return true;
            }

            return false;
        }

        private void MoUIPatientService_ActivePatientChanged(cPatientPresenter poChangedPatient)
        {
            // A Patient.Id of Guid.Empty marks the no-patient case; any other Id selects the
            // patient view.
            if (poChangedPatient.Patient.Id == Guid.Empty)
            {
                SetView(eDashboardPage.NoPatientSelected);
            }
            else
            {
                SetView(eDashboardPage.PatientSelected);
            }
        }

        private static void DeleteOldMSIFiles(iApplicationService poApplicationService)
        {
            //Remove existing .msi files -  They are not needed anymore
            string applicationDataFolder = poApplicationService.GetCurrentUserApplicationDataPath();
            // Only top-level files are listed, and the ".msi" match is case-sensitive, so a file
            // ending in ".MSI" is kept.
            foreach (string lsFile in Directory.GetFiles(applicationDataFolder))
            {
                if (lsFile.EndsWith(".msi"))
                {
                    // GetFiles returns full paths, and Path.Combine returns its second argument
                    // when that argument is rooted, so the listed file itself is deleted.
                    File.Delete(Path.Combine(applicationDataFolder, lsFile));
                }
            }
        }

        /// <summary>
        /// Consumes the static startup parameters once. In administration mode it first selects the
        /// patient by online GUID, then checks that the active patient matches. On a mismatch it
        /// asks whether to open the settings switch and returns early; on a match it awaits the
        /// device import dialog before all six parameters are reset.
        /// </summary>
        private async Task StartUpApplicationFromWebApp()
        {
            if (cMylifeProtocolParser.STARTUP_PATIENT_ONLINE_GUID != Guid.Empty)
            {
                // Only administration mode changes the active patient here; otherwise the check
                // below compares whichever patient is already active.
                if (moExecutionContext.GetUserPreferences().AdministrationEnabled)
                {
                    //If a patient ID was provided we need to sync all patients to find out if we already have that patient
                    moUIPatientService.SelectPatientByOnlineID(cMylifeProtocolParser.STARTUP_PATIENT_ONLINE_GUID);
                }

                if (moUIPatientService.GetActivePatient().Patient.OnlineId !=
                    cMylifeProtocolParser.STARTUP_PATIENT_ONLINE_GUID)
                {
                    aLogger.LogInfo(this, "Patient was not found for initialization from WebApp");
                    // The application name is inserted into the translated "AccountsDifferContent"
                    // text.
                    var lsAccount = cCommonContants.APPLICATION_NAME;

                    // Reset cache of Parameters to avoid loop
                    cMylifeProtocolParser.STARTUP_PATIENT_ONLINE_GUID = Guid.Empty;
                    cMylifeProtocolParser.STARTUP_DEVICETYPE = string.Empty;
                    cMylifeProtocolParser.STARTUP_USER_ID = Guid.Empty;

                    // A true result from the Question message leads to the settings page opened on
                    // its dashboard switch subview.
                    if (moMessagingService.DisplayMessage(MylifeTranslationDesigner.GetString("AccountsDiffer"),
                        string.Format(MylifeTranslationDesigner.GetString("AccountsDifferContent"), lsAccount),
                        TypeOfMessage.Question))
                    {
                        MessengerInstance.Send(new cNavigateToViewModelMessage()
                        {
                            GoToViewModel = typeof(cSettingsPage),
                            SubView = SubViews.Settings_DashboardSwitch
                        });
                    }

                    // Returning here leaves the device type id, serial number and task parameters
                    // as they were.
                    return;
                }

                // The import dialog is shown only after the startup patient is confirmed as the
                // active one.
                await moMessagingService.DeviceImportDialog(moUIDeviceImportService);
            }

            // Reached when no startup GUID was set or after the import dialog; all startup
            // parameters are reset so the flow runs once.
            cMylifeProtocolParser.STARTUP_PATIENT_ONLINE_GUID = Guid.Empty;
            cMylifeProtocolParser.STARTUP_DEVICETYPE = string.Empty;
            cMylifeProtocolParser.STARTUP_USER_ID = Guid.Empty;
            cMylifeProtocolParser.STARTUP_DEVICETYPEID = -1;
            cMylifeProtocolParser.STARTUP_SERIALNUMBER = string.Empty;
            cMylifeProtocolParser.STARTUP_TASK = string.Empty;
        }

        #endregion

        #region cPageViewModelBase overrides

        /// <summary>
        /// the help file id for this page
        /// </summary>
        public override eHelpMark HelpMark => eHelpMark.DashboardPage;

        /// <summary>
        /// To be implemented in the derived class an must return the page name, which will be displayed in the top of the page
        /// </summary>
        /// <returns></returns>
        public override string GetPageName()
        {
            // The page title comes from the translation resources under the "Dashboard" key.
            return MylifeTranslationDesigner.GetString("Dashboard");
        }


        /// <summary>
        /// To be implemented in the derived class and is user to do pre-work before the data is shown
        /// This function only gets called if the page shows up in the UI, which means, that the page was already instanciated, where as the constructor get called when the page was instanciated
        /// </summary>
        public override void BeforePageIsDisplayed()
        {
            base.BeforePageIsDisplayed();

            // Added on every display and removed in BeforePageIsClosed, so display and close calls
            // must pair up or the handler runs twice per import.
            moUIDeviceImportService.ImportCompleted += MoUIDeviceImportService_ImportCompleted;
        }

        private void MoUIDeviceImportService_ImportCompleted()
        {
            // After an import the view is chosen again from the active patient; the patient branch
            // also reruns UpdateData so imported data appears.
            if (moUIPatientService.GetActivePatient().Patient.Id == Guid.Empty)
            {
                SetView(eDashboardPage.NoPatientSelected);
            }
            else
            {
                SetView(eDashboardPage.PatientSelected);
            }
        }

        /// <summary>
        /// To be implemented in the derived class and is user to do post-work of the page before it gets closed
        /// This function only gets called if the page shows up in the UI, which means, that the page was already instanciated, where as the constructor get called when the page was instanciated
        /// </summary>
        public override void BeforePageIsClosed()
        {
            moUIDeviceImportService.ImportCompleted -= MoUIDeviceImportService_ImportCompleted;

            // Both children are cleaned up and released; the next OnViewLoaded or patient change
            // builds fresh ones through SetView.
            moNoPatientSelectedViewModel?.Cleanup();
            moPatientSelectedViewModel?.Cleanup();

            moNoPatientSelectedViewModel = null;
            moPatientSelectedViewModel = null;
        }

        /// <summary>
        /// Checks run in order: a missing installation country navigates to settings, then an empty
        /// patient list outside administration mode navigates to the patient page. Only after that
        /// is a view chosen: administration mode with no active patient shows the no-patient view,
        /// and every other case shows the patient view.
        /// </summary>
        protected override void OnViewLoaded()
        {
            cUserPreferences loUserPreferences = moExecutionContext.GetUserPreferences();
            if (string.IsNullOrWhiteSpace(loUserPreferences.InstallationCountryName))
            {
                Messenger.Default.Send(
                    new cNavigateToViewModelMessage { GoToViewModel = typeof(cSettingsPage) });
            }
            else if (!loUserPreferences.AdministrationEnabled && moUIPatientService.GetAllPatients().Count == 0)
            {
                Messenger.Default.Send(
                    new cNavigateToViewModelMessage { GoToViewModel = typeof(cPatientPage) });
            }
            else if (loUserPreferences.AdministrationEnabled &&
                     moUIPatientService.GetActivePatient().Patient.Id == Guid.Empty)
            {
                SetView(eDashboardPage.NoPatientSelected);
            }
            else
            {
                SetView(eDashboardPage.PatientSelected);
            }

            // Started without awaiting, in every branch above, including after a navigation
            // message has been sent.
            cMisc.RunTaskWithExceptionHandling(this, StartUpApplicationFromWebApp());
        }

        #endregion
    }

    /// <summary>
    /// Returns true when the bound SelectedView matches the view named by the ConverterParameter,
    /// compared by string form. Example: value PatientSelected with parameter "NoPatientSelected"
    /// gives false; any value other than PatientSelected counts as NoPatientSelected.
    /// </summary>
    public class DashboardPageViewToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Using ToString lets the parameter be given either as the enum value or as its name.
            string lsParameter = parameter.ToString();
            if ((eDashboardPage)value == eDashboardPage.PatientSelected)
            {
                if (lsParameter.Equals(eDashboardPage.PatientSelected.ToString()))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            if (lsParameter.Equals(eDashboardPage.NoPatientSelected.ToString()))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Inverse mapping: true yields the parameter's view and false yields the other one; here
        /// the parameter is cast directly, so it must be an eDashboardPage value rather than a
        /// string.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool lbVisible = (bool)value;
            eDashboardPage leCheckState = (eDashboardPage)parameter;

            if (lbVisible)
            {
                if (leCheckState == eDashboardPage.PatientSelected)
                {
                    return eDashboardPage.PatientSelected;
                }
                else
                {
                    return eDashboardPage.NoPatientSelected;
                }
            }
            else
            {
                if (leCheckState == eDashboardPage.PatientSelected)
                {
                    return eDashboardPage.NoPatientSelected;
                }
                else
                {
                    return eDashboardPage.PatientSelected;
                }
            }
        }
    }
}
