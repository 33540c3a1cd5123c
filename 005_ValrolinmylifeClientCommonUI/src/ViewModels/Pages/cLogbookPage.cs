namespace Valrolin.mylife.Client.CommonUI.ViewModels.Pages
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using GalaSoft.MvvmLight.Command;
    using Valrolin.mylife.Client.CommonUI.Code;
    using Valrolin.mylife.Client.CommonUI.Messages;
    using Valrolin.mylife.Client.CommonUI.SortingComparer;
    using Valrolin.mylife.Client.CommonUI.UIServices;
    using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
    using Valrolin.mylife.Client.CommonUI.ViewModels.Controls;
    using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
    using Valrolin.mylife.Client.CommonUI.ViewModels.Windows;
    using Valrolin.mylife.Client.Entities;
    using Valrolin.mylife.Client.Entities.Event;
    using Valrolin.mylife.Client.PDFReport;
    using Valrolin.mylife.Client.Report;
    using Valrolin.mylife.Client.Services;
    using Valrolin.mylife.Core.AppLanguage;
    using Valrolin.mylife.Core.Common;
    using Valrolin.mylife.Core.Common.Tools;
    using Valrolin.mylife.Core.Logging;
    using Valrolin.mylife.Core.ToggleSwitch;
    using Valrolin.mylife.Data;
    using Valrolin.mylife.Data.Entities;
    using eDateRangeKind = Valrolin.mylife.Client.CommonUI.UIServices.eDateRangeKind;

    /// <summary>
    /// View Model for the logbook page
    /// </summary>
    public class cLogbookPage : cPageViewModelBase
    {
        /// <summary>
        /// Storage field for the <see cref="LogbookViewModel"/>
        /// </summary>
        cLogbookView moLogbookViewModel = null;

        /// <summary>
        /// Storage field for the <see cref="ChronologicalViewModel"/>
        /// </summary>
        cChronologicalView moChronologicalViewModle = null;

        /// <summary>
        /// The events which are displayed being displayed in <see cref="ChronologicalViewModel"/>
        /// </summary>
        List<cEvent> mcolEventsForChronologicalViewInSelectedDateRange;

        /// <summary>
        /// The events which are displayed being displayed in <see cref="LogbookViewModel"/>
        /// </summary>
        List<cEvent> mcolEventsForLogbookViewInSelectedDateRange;

        /// <summary>
        /// Storage variable field for exection context
        /// </summary>
        private IExecutionContext moExecutionContext;

        /// <summary>
        /// Storage variable for IApplicationService
        /// </summary>
        private readonly iApplicationService moApplicationService;

        /// <summary>
        /// Storage field for the <see cref="cDateTimeService"/>
        /// </summary>
        private readonly cDateTimeService moDateTimeService;

        /// <summary>
        /// Storage for the <see cref="IEventService"/>
        /// </summary>
        private readonly iEventService moEventService;

        /// <summary>
        /// Storage field for the <see cref="iMessageService"/>
        /// </summary>
        private readonly iMessageService moMessagingService;

        /// <summary>
        /// Storage field for the <see cref="IPatientService"/>
        /// </summary>
        private readonly IPatientService moPatientService;

        /// <summary>
        /// Storage field for the <see cref="IDeviceService"/>
        /// </summary>
        private iDeviceService moDeviceService;

        /// <summary>
        /// Storage field for the <see cref="IAuditLogService"/>
        /// </summary>
        private IAuditLogService moAuditlogService;

        /// <summary>
        /// Storage field to indicate if loading dialog should not be displayed when accepting filter settings for blood glucose
        /// </summary>
        private bool mbIgnoreBloodGlucoseFilterLoadingDialog;

        /// <summary>
        /// Storage field fpr <see cref="IOnlineService"/> interface
        /// </summary>
        private IOnlineService moOnlineService;

        /// <summary>
        /// Storage field for the current patient entity
        /// </summary>
        private cPatient moCurrentPatient;

        /// <summary>
        /// Storage field for the <see cref="iUIPatientService"/>
        /// </summary>
        private iUIPatientService moUIPatientService;

        /// <summary>
        /// Storage field for the <see cref="iUIFilterSelectorService"/>
        /// </summary>
        private iUIFilterSelectorService moUIFilterSelectorService;

        /// <summary>
        /// Storage field for <see cref="cMax3FilterAvailableFiterService"/>
        /// </summary>
        private cMax3FilterAvailableFiterService moMax3FilterService;

        /// <summary>
        /// Storage field for the <see cref="iUIDateSelectionService"/>
        /// </summary>
        private iUIDateSelectionService moDateSelectionService;

        /// <summary>
        /// Storage field for the <see cref="iUISynchService"/>
        /// </summary>
        private readonly iUISynchService moUISynchService;

        /// <summary>
        /// storage field for <see cref="iUIChartAndStatisticsDataService"/>
        /// </summary>
        private readonly iUIChartAndStatisticsDataService moUIChartAndStatisticsDataService;

        /// <summary>
        /// storage field for <see cref="iUIDeviceImportService"/>
        /// </summary>
        private readonly iUIDeviceImportService moUIDeviceImportService;

        /// <summary>
        /// Storage field for whether the page is in clinic mode
        /// </summary>
        private bool mbIsClinicMode;

        /// <summary>
        /// used to store current filter settings
        /// </summary>
        private SelectedDateServiceModel moDateControl;

        /// <summary>
        /// Instance variable to store the current blood glucose unit, which is available to XAML code without using a DataContext
        /// </summary>
        private static eBloodGlucoseUnit meCurrentBloodGlucoseUnit;

        /// <summary>
        /// Instance variable to store the current patient profile, which is available to XAML code without using a DataContext
        /// </summary>
        private static cPatientProfile moCurrentPatientProfile;

        /// <summary>
        /// Instance variable to store the current formatting service, which is available to XAML code without using a DataContext
        /// </summary>
        private static iFormatting moFormatting;

        /// <summary>
        /// Storage variable for the command
        /// </summary>
        private RelayCommand moGoToChronologicalViewCommand;

        /// <summary>
        /// Storage variable for the command
        /// </summary>
        private RelayCommand moGoToLogbookViewCommand;

        /// <summary>
        /// Storage variable for the <see cref="SelectedView"/>
        /// </summary>
        private LogbookView meSelectedView;

        /// <summary>
        /// Storage variable for the <see cref="CurrentView"/>
        /// </summary>
        private cViewModelBase moCurrentView;

        /// <summary>
        /// Storage field for list of all logbook view event categories
        /// </summary>
        private List<int> mcolAllLogbookViewEvents = new List<int>() { 2, 1, 9, 8, 22, 17, 5, 7, 6 };

        /// <summary>
        /// Initializes a new instance of the <see cref="cLogbookPage"/> class.
        /// </summary>
        /// <param name="poApplicationService">
        ///     Storage variable for IApplicationService
        /// </param>
        /// <param name="poLanguage">
        ///     view model for language service
        /// </param>
        /// <param name="poFormatting">
        ///     Instance of the <see cref="iFormatting"/> to use
        /// </param>
        /// <param name="poDateTimeService">
        ///     Instance of <see cref="cDateTimeService"/> to use
        /// </param>
        /// <param name="poEventService">
        ///     Instance of the <see cref="IEventService"/> to use
        /// </param>
        /// <param name="poMessagingService">
        ///     Instance of the <see cref="iMessageService"/> log in to use
        /// </param>
        /// <param name="poPatientService">
        ///     Instance of the <see cref="IPatientService"/> to use
        /// </param>
        /// <param name="poExecutionContext">
        ///     Instance of execution service
        /// </param>
        /// <param name="poDeviceService">The po device service.</param>
        /// <param name="poAuditlogService">The po auditlog service.</param>
        /// <param name="poOnlineService">The online service.</param>
        /// <param name="poUiPatientService">
        ///  user interface patient service    
        /// </param>
        /// <param name="poFilterSelectorService">The user interface filter selector service.</param>
        /// <param name="poMax3FilterService">The max3 filter service.</param>
        /// <param name="poUIDateSelectionService">The poUIDateSelectionService.</param>
        /// <param name="poUISynchService">The poUISynchService.</param>
        /// <param name="poUIChartAndStatisticsDataService">The data service.</param>
        /// <param name="poUIDeviceImportService">The data service.</param>
        public cLogbookPage(iApplicationService poApplicationService,
            cLanguageService poLanguage,
            iFormatting poFormatting,
            cDateTimeService poDateTimeService,
            iEventService poEventService,
            iMessageService poMessagingService,
            IPatientService poPatientService,
            IExecutionContext poExecutionContext,
            iDeviceService poDeviceService,
            IAuditLogService poAuditlogService,
            IOnlineService poOnlineService,
            iUIPatientService poUiPatientService,
            iUIFilterSelectorService poFilterSelectorService,
            cMax3FilterAvailableFiterService poMax3FilterService,
            iUIDateSelectionService poUIDateSelectionService,
            iUISynchService poUISynchService,
            iUIChartAndStatisticsDataService poUIChartAndStatisticsDataService,
            iUIDeviceImportService poUIDeviceImportService)
            : base(poLanguage, poFormatting, poUiPatientService, poFilterSelectorService)
        {
            moDateSelectionService = poUIDateSelectionService;
            moUIFilterSelectorService = poFilterSelectorService;
            moUIPatientService = poUiPatientService;
            moOnlineService = poOnlineService;
            moApplicationService = poApplicationService;
            moApplicationService = poApplicationService;
            moDateTimeService = poDateTimeService;
            moEventService = poEventService;
            moMessagingService = poMessagingService;
            moPatientService = poPatientService;
            moDeviceService = poDeviceService;
            moAuditlogService = poAuditlogService;
            moFormatting = poFormatting;

            this.CurrentView = new cLogbookView(poLanguage);

            this.moExecutionContext = poExecutionContext;

            // Set at construction so the static unit XAML reads has a value before the page is
            // first shown.
            meCurrentBloodGlucoseUnit = moExecutionContext.GetUserPreferences().PreferredBloodGlucoseUnit;
            this.moMax3FilterService = poMax3FilterService;
            this.moUISynchService = poUISynchService;
            this.moUIChartAndStatisticsDataService = poUIChartAndStatisticsDataService;
            this.moUIDeviceImportService = poUIDeviceImportService;
        }

        /// <summary>
        /// Gets or sets whether the page is in clinic mode
        /// </summary>
        public bool IsClinicMode
        {
            get
            {
                return this.mbIsClinicMode;
            }

            set
            {
                this.mbIsClinicMode = value;
                this.RaisePropertyChanged(nameof(this.IsClinicMode));
            }
        }

        /// <summary>
        /// set and get current date ranges
        /// </summary>
        public SelectedDateServiceModel DateControl
        {
            get
            {
                return this.moDateControl;
            }

            set
            {
                this.moDateControl = value;
            }
        }

        /// <summary>
        /// EventPresenter to preset if user navigates via message tray.
        /// </summary>
        public object PreSetEventPresenter
        {
            get;
            set;
        }

        /// <summary>
        /// Instance variable to store the current blood glucose unit, which is available to XAML code without using a DataContext
        /// </summary>
        public static eBloodGlucoseUnit CurrentBloodGlucoseUnit
        {
            get
            {
                return meCurrentBloodGlucoseUnit;
            }

            set
            {
                meCurrentBloodGlucoseUnit = value;
            }
        }

        /// <summary>
        /// Instance variable to store the current patient profile, which is available to XAML code without using a DataContext
        /// </summary>
        public static cPatientProfile CurrentPatientProfile
        {
            get
            {
                return moCurrentPatientProfile;
            }

            set
            {
                moCurrentPatientProfile = value;
                // Only this static property raises StaticPropertyChanged; the unit and formatting
                // setters do not notify bindings.
                NotifyStaticPropertyChanged(nameof(CurrentPatientProfile));
            }
        }

        /// <summary>
        /// Occurs when static property changed.
        /// </summary>
        public static event PropertyChangedEventHandler StaticPropertyChanged;

        /// <summary>
        /// Notifies a static property changed.
        /// </summary>
        /// <param name="ptPropertyName">Name of the property.</param>
        protected static void NotifyStaticPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string ptPropertyName = null)
        {
            StaticPropertyChanged?.Invoke(null, new PropertyChangedEventArgs(ptPropertyName));
        }

        /// <summary>
        /// Instance variable to store the current formatting service, which is available to XAML code without using a DataContext
        /// </summary>
        public static iFormatting Formatting
        {
            get
            {
                return moFormatting;
            }

            set
            {
                moFormatting = value;
            }
        }

        /// <summary>
        /// Gets the current nutrition unit
        /// </summary>
        /// <value>
        /// The current nutrition unit.
        /// </value>
        public static eNutritionUnit CurrentNutritionUnit
        {
            // Always carbohydrates, whatever the user's preferred nutrition unit.
            get
            {
               return eNutritionUnit.Carbohydrate;
            }
        }

        /// <summary>
        /// Exports the active patient's data as anonymised CSV files, including serial numbers only
        /// when requested; nothing is written for an empty patient ID.
        /// </summary>
        public void RunAnonymousCSVExport(string ptFileName, bool pbIncludeSN)
        {
            cPatientPresenter loPatient = moUIPatientService.GetActivePatient();

            // An empty patient ID means no patient is active.
            if (loPatient.Patient.Id == Guid.Empty)
            {
                return;
            }

            string lcAppVersion = cOnlineService.GetAppVersionLong();

            cExportAnonymousCSV loCSV = new cExportAnonymousCSV(
                    moMessagingService,
                    moDateTimeService,
                    moEventService,
                    moExecutionContext,
                    moFormatting,
                    moDeviceService);

            loCSV.CreateCSVFiles(loPatient.Patient.Id, ptFileName, pbIncludeSN, lcAppVersion);
        }


        /// <summary>
        /// Gets the nutrition unit translated.
        /// </summary>
        /// <value>
        /// The nutrition unit translated.
        /// </value>
        public static string CurrentNutritionUnitAsText
        {
            get
            {
                return CurrentNutritionUnit.GetTranslation();
            }
        }

        /// <summary>
        /// Gets the command to go to go to CharView.
        /// </summary>
        public ICommand GoToChronologicalViewCommand
        {
            get
            {
                if (this.moGoToChronologicalViewCommand == null)
                {
                    this.moGoToChronologicalViewCommand = new RelayCommand(this.GoToChronologicalView);
                }

                return this.moGoToChronologicalViewCommand;
            }
        }

        /// <summary>
        /// Gets the command to go to go to LogbookView.
        /// </summary>
        public ICommand GoToLogbookViewCommand
        {
            get
            {
                if (this.moGoToLogbookViewCommand == null)
                {
                    this.moGoToLogbookViewCommand = new RelayCommand(this.GoToLogbookView);
                }

                return this.moGoToLogbookViewCommand;
            }
        }

        /// <summary>
        /// Gets or sets the current settings
        /// </summary>
        public LogbookView SelectedView
        {
            get { return this.meSelectedView; }
            set { this.Set<LogbookView>(nameof(this.SelectedView), ref this.meSelectedView, value); }
        }

        /// <summary>
        /// Gets or sets the current selected mode
        /// </summary>
        public cViewModelBase CurrentView
        {
            get { return this.moCurrentView; }
            set { this.Set<cViewModelBase>(nameof(this.CurrentView), ref this.moCurrentView, value); }
        }

        /// <summary>
        /// Jumps to chronological view.
        /// </summary>
        private void GoToChronologicalView()
        {
            this.SetView(LogbookView.Chronological);
        }

        /// <summary>
        /// Switchs to logbook view
        /// </summary>
        private void GoToLogbookView()
        {
            this.SetView(LogbookView.Logbook);
        }

        /// <summary>
        /// Trigers filter events and upates page if neccessary
        /// </summary>
        public override void BeforePageIsDisplayed()
        {
            base.BeforePageIsDisplayed();
            // When data entry in clinic mode is allowed the page never runs in clinic mode;
            // otherwise clinic mode follows the user's administration preference.
            if (cToggleSwitchService.Instance.IsDataEntryInClinicModeAllowed)
            {
                this.IsClinicMode = false;
            }
            else
            {
                this.IsClinicMode = moExecutionContext.GetUserPreferences().AdministrationEnabled;
            }

            CurrentPatientProfile = moUIPatientService.GetActivePatient().Patient.PatientProfile;
            CurrentBloodGlucoseUnit = moExecutionContext.GetUserPreferences().PreferredBloodGlucoseUnit;
            // Handlers are attached each time the page is shown and detached in
            // BeforePageIsClosed; both must stay paired or handlers pile up and reloads run more
            // than once.
            moUIFilterSelectorService.CurrentFilterSettingsChanged += this.MoFilterSelectorService_CurrentFilterSettingsChanged;
            this.CurrentFilterSettings = this.moUIFilterSelectorService.GetCurrentFilterSettings();
            meCurrentBloodGlucoseUnit = moExecutionContext.GetUserPreferences().PreferredBloodGlucoseUnit;

            this.moDateSelectionService.DateSelectionChanged += this.MoDateSelectionService_DateSelectionChanged;
            this.moUIPatientService.ActivePatientChanged += this.MoUIPatientService_ActivePatientChanged;

            this.moUISynchService.PatientSyncCompleted += this.MoUISynchService_PatientSyncCompleted;
            this.moUIDeviceImportService.ImportCompleted += this.MoUIDeviceImportService_ImportCompleted;

            this.DateControl = this.moDateSelectionService.GetCurrentDateRange();

            // The tracked event types are applied to the filter selector only when a profile
            // exists.
            if (CurrentPatientProfile != null)
            {
                this.moUIFilterSelectorService.ApplyPatientEventTypeIdTrak(CurrentPatientProfile.ListOfTrackedEventTypeIDs);
            }

            this.InitializeDataForViewLoading();
        }

        /// <summary>
        /// load after device import was completed successfully
        /// </summary>
        private void MoUIDeviceImportService_ImportCompleted()
        {
            this.InitializeDataForViewLoading();
        }

        /// <summary>
        /// Event Handler for ActivePatientChanged
        /// </summary>
        /// <param name="poChangedPatient">The new active patient</param>
        private void MoUIPatientService_ActivePatientChanged(cPatientPresenter poChangedPatient)
        {
            // Both caches are cleared so the next reload builds views for the new patient.
            CurrentPatientProfile = poChangedPatient.Patient.PatientProfile;
            this.DateControl = this.moDateSelectionService.GetCurrentDateRange();
            this.moChronologicalViewModle = null;
            this.moLogbookViewModel = null;

            // A real patient drives the filter from its tracked types; an empty patient ID resets
            // the filter to defaults.
            if (poChangedPatient.Patient.Id != Guid.Empty)
            {
                this.moUIFilterSelectorService.ApplyPatientEventTypeIdTrak(CurrentPatientProfile.ListOfTrackedEventTypeIDs);
                this.CurrentFilterSettings = this.moUIFilterSelectorService.GetCurrentFilterSettings();
            }
            else
            {
                this.moUIFilterSelectorService.ApplyDefaultSettings();
            }

            this.InitializeDataForViewLoading();
        }

        void MoUISynchService_PatientSyncCompleted(eCloudSyncState peCloudSyncState)
        {
            // Only a successful sync reloads; other states leave the shown data unchanged.
            if (peCloudSyncState == eCloudSyncState.Successful)
            {
                this.ReloadEventData(false);
            }
        }

        /// <summary>
        /// Initializes the data for view loading.
        /// </summary>
        void InitializeDataForViewLoading()
        {
            // The preselected sub view only overrides the current view when it differs from the
            // enum's default value; any value other than chronological maps to the logbook grid.
            if (this.PreselectedSubView != default(SubViews))
            {
                switch (this.PreselectedSubView)
                {
                    case SubViews.Logbook_Chronological:
                        this.SelectedView = LogbookView.Chronological;
                        break;
                    default:
                        this.SelectedView = LogbookView.Logbook;
                        break;
                }
            }

            // With no preset event the data is reloaded directly; with one, loading is left to the
            // date-change handler set up below, and nothing is loaded when the preset sub view is
            // not chronological.
            if (this.PreSetEventPresenter == null)
            {
                this.ReloadEventData(false);
            }
            else
            {
                if(this.PreselectedSubView == SubViews.Logbook_Chronological)
                {
                    try
                    {
                        var loEvent = (cEventPresenter)this.PreSetEventPresenter;
                        this.moDateSelectionService.DateSelectionChanged -= this.MoDateSelectionService_DateSelectionChanged;
                        // The original handler is detached and a one-off lambda handles the next
                        // date change, so the chronological view model built by that reload can be
                        // told which event to scroll to before normal handling resumes.
                        bool lbPresetHandled = false;
                        this.moDateSelectionService.DateSelectionChanged += (sender, args) =>
                        {
                            if (lbPresetHandled)
                            {
                                return;
                            }

                            lbPresetHandled = true;
                            this.MoDateSelectionService_DateSelectionChanged(sender, args);
                            // Relies on the reload above having left the view on the chronological
                            // view model; if it has not been built, this line throws.
                            this.moChronologicalViewModle.EventToScrollTo = loEvent;
                            // Re-attaches the normal handler after the first date change; the
                            // lambda itself stays subscribed, but later date changes find the
                            // flag set and return at once.
                            this.moDateSelectionService.DateSelectionChanged += this.MoDateSelectionService_DateSelectionChanged;
                        };
                        // Narrows the range to the single day of the preset event; the change
                        // event this raises is what triggers the lambda above.
                        this.moDateSelectionService.UpdateDateRangeData(
                            new SelectedDateServiceModel()
                                {
                                    DateFrom = loEvent.TimeValueAsDate,
                                    DateTo = loEvent.TimeValueAsDate,
                                    SelectedKindOfDateRange =
                                        eDateRangeKind
                                        .PersonalDateRange
                                });
                    }
                    catch (Exception loEx)
                    {
                        aLogger.LogException(this, loEx);
                        // Removing then adding again leaves the normal handler attached exactly
                        // once, whether or not the failure happened before it was detached.
                        this.moDateSelectionService.DateSelectionChanged -=
                            this.MoDateSelectionService_DateSelectionChanged;
                        this.moDateSelectionService.DateSelectionChanged +=
                            this.MoDateSelectionService_DateSelectionChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Handels changes in selected date ranges and updates data
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        void MoDateSelectionService_DateSelectionChanged(object sender, SelectedDateServiceModel e)
        {
			this.DateControl = e;
            this.ReloadEventData(false);
        }

        /// <summary>
        /// Updates the events in viewmodels
        /// </summary>
        /// <param name="pbDisplayWaitDialog">indicate if wait dialog should be shown</param>
        void ReloadEventData(bool pbDisplayWaitDialog)
        {
            aLogger.LogDebug(this, "ReloadEventData started with pbDisplayWaitDialog:" + (pbDisplayWaitDialog ? "true" : "false"));

            // Both cached sub view models are dropped so SetView rebuilds them from the reloaded
            // event lists.
            this.moChronologicalViewModle = null;
            this.moLogbookViewModel = null;

            //// force to reload the event so the data grids have the current filtered entries

            this.LogbookFilterConditionsUpdated();

            cGenericTypeCollection<cEventType> loPatientEventTypeCollection = null;
            cPatientPresenter loPatient = moUIPatientService.GetActivePatient();

            try
            {
                // For an empty patient ID the event types stay null; a failed lookup is logged and
                // shown, and loading continues with null types.
                if (loPatient.Patient.Id != Guid.Empty)
                {
                    loPatientEventTypeCollection = this.moEventService.GetPatientEventTypes(loPatient.Patient.Id);
                    
                }
                else
                {
                    loPatientEventTypeCollection = null;
                }
            }
            catch (Exception ex)
            {
                aLogger.LogException(this, ex);
                this.moMessagingService.DisplayException(ex, true);
            }

            cUserPreferences loPref = this.moExecutionContext.GetUserPreferences();

            if (pbDisplayWaitDialog)
            {
                // Assumes DateControl and both its dates are set; e.g. a range from the 1st to the
                // 31st gives 30 days and shows the dialog, while the 1st to the 30th gives 29 and
                // does not.
                TimeSpan loIntervalSpan = this.DateControl.DateTo.Value - this.DateControl.DateFrom.Value;

                if (loIntervalSpan.TotalDays > 29)
                {
                    this.moMessagingService.DisplayLoadingDialog();
                }
            }

            if (loPatient.Patient.Id != Guid.Empty)
            {
                cEvent[] loEvents;
                Predicate<cEventDTO> loEventPredicate = cDataSourcePredicates.GetTrackedEventsQuery(loPatient.Patient.PatientProfile, this.CurrentFilterSettings, loPatientEventTypeCollection, this.moDateTimeService);
                // The chronological list honours the patient's tracked types and the current
                // filter settings.
                loEvents = this.moEventService.GetEventsMatching(loPatient.Patient.Id, this.moDateTimeService.DateTimeToLocalDate(this.DateControl.DateFrom.Value), this.moDateTimeService.DateTimeToLocalDate(this.DateControl.DateTo.Value), loEventPredicate);

                // CGM events and events marked invisible for the logbook are removed from both
                // lists.
                IEnumerable<cEvent> lLogBookedEvents = this.FilterForLogBook(loEvents);

                this.mcolEventsForChronologicalViewInSelectedDateRange = lLogBookedEvents.ToList();

                // manual logbook settings doesn't apply for logbookview
                loEventPredicate = cDataSourcePredicates.GetEventsInAllDayWithGivenEventTypeIDsQuery(
                    this.mcolAllLogbookViewEvents.ToArray(),
                    new cFilterSettings()
                        {
                            AfterBreakfast = true,
                            AfterDinner = true,
                            AfterLunch = true,
                            AllDay = true,
                            BeforeBreakfast = true,
                            BeforeDinner = true,
                            BeforeLunch = true,
                            NightTime = true,
                            ShowDeviceGlucoseEntries = true,
                            ShowManualGlucoseEntries = true
                        },
                    this.moDateTimeService
                    );

                cEvent[] loLogbookEvents = this.moEventService.GetEventsMatching(loPatient.Patient.Id, this.moDateTimeService.DateTimeToLocalDate(this.DateControl.DateFrom.Value), this.moDateTimeService.DateTimeToLocalDate(this.DateControl.DateTo.Value), loEventPredicate);
                 lLogBookedEvents = this.FilterForLogBook(loLogbookEvents);
                this.mcolEventsForLogbookViewInSelectedDateRange = new List<cEvent>(lLogBookedEvents);
            }
            else
            {
                // The chronological list is not reset here, so an empty patient ID keeps the
                // previous list, and SetView then shows no events because of its own patient
                // check.
                this.mcolEventsForLogbookViewInSelectedDateRange = new List<cEvent>();
            }

            this.SetView(this.SelectedView);
            // Ends the loading dialog unconditionally, also when none was shown.
            this.moMessagingService.EndLoadingDialog();
        }

        /// <summary>
        /// Switches between logbook and chronological mode
        /// </summary>
        /// <param name="peLogbookView">new view that should be used</param>
        private void SetView(LogbookView peLogbookView)
        {
            if (peLogbookView == LogbookView.Chronological)
            {
                // Sub view models are cached and rebuilt only after being set to null, so every
                // change to the event lists must null the matching cache.
                if (this.moChronologicalViewModle == null)
                {
                    var loChronologicalEvents = new ObservableCollection<cEventPresenter>();

                    this.moChronologicalViewModle = new cChronologicalView(this.LanguageService);

                    cPatientPresenter loPatient = moUIPatientService.GetActivePatient();

                    if (loPatient.Patient.Id != Guid.Empty && this.mcolEventsForChronologicalViewInSelectedDateRange != null)
                    {
                        var loPatientEventTypeCollection = this.moEventService.GetPatientEventTypes(loPatient.Patient.Id);

                        cUserPreferences loPref = this.moExecutionContext.GetUserPreferences();

                        eBloodGlucoseUnit lePreferredBGUnit = loPref.PreferredBloodGlucoseUnit;
                        eNutritionUnit loPRefferedNutrition = loPref.PreferredNutritionUnit;

                        loChronologicalEvents = new ObservableCollection
                            <cEventPresenter>(
                            Array.ConvertAll(
                                this.mcolEventsForChronologicalViewInSelectedDateRange.ToArray(),
                                item =>
                                new cEventPresenter(
                                    item,
                                    moFormatting,
                                    this.moDateTimeService,
                                    loPatientEventTypeCollection,
                                    lePreferredBGUnit,
                                    loPRefferedNutrition)));
                    }

                    // Events are handed over through a sorter using the chronological comparer, so
                    // the order of the source list does not matter.
                    this.moChronologicalViewModle.SetEventsToDisplay(new cModelSorter<cEventPresenter>(loChronologicalEvents, new ChronologicalModelComparer()));
                }

                this.CurrentView = this.moChronologicalViewModle;
            }
            else
            {
                if (this.moLogbookViewModel == null)
                {
                    cUserPreferences loPref = this.moExecutionContext.GetUserPreferences();

                    this.moLogbookViewModel = new cLogbookView(this.LanguageService);

                    cPatientPresenter loPatient = moUIPatientService.GetActivePatient();

                    if (loPatient.Patient.Id != Guid.Empty && this.mcolEventsForLogbookViewInSelectedDateRange != null)
                    {
                        this.moLogbookViewModel.SetEventsToDisplay(
                            this.mcolEventsForLogbookViewInSelectedDateRange,
                            loPref.PreferredBloodGlucoseUnit,
                            this.moDateTimeService.DateTimeToLocalDate(this.DateControl.DateFrom.Value),
                            this.moDateTimeService.DateTimeToLocalDate(this.DateControl.DateTo.Value),
                            this.moDateTimeService,
                            moFormatting,
                            loPatient.Patient.PatientProfile);
                    }
                    else
                    {
                        // For an empty patient ID an empty list is still passed so the grid shows
                        // the selected date range with no entries.
                        this.moLogbookViewModel.SetEventsToDisplay(
                            new List<cEvent>(),
                            loPref.PreferredBloodGlucoseUnit,
                            this.moDateTimeService.DateTimeToLocalDate(this.DateControl.DateFrom.Value),
                            this.moDateTimeService.DateTimeToLocalDate(this.DateControl.DateTo.Value),
                            this.moDateTimeService,
                            moFormatting,
                            loPatient.Patient.PatientProfile);
                    }
                }

                this.CurrentView = this.moLogbookViewModel;
            }

            // Set last so SelectedView always matches the view model just shown.
            this.SelectedView = peLogbookView;
        }

        /// <summary>
        /// Gets the name of the page.
        /// </summary>
        /// <returns>
        /// Name of the page
        /// </returns>
        public override string GetPageName()
        {
            return MylifeTranslationDesigner.GetString("Logbook");
        }

        /// <summary>
        /// Gets the help mark of the page.
        /// </summary>
        public override eHelpMark HelpMark
        {
            get
            {
                return eHelpMark.LogBookPage;
            }
        }

        /// <summary>
        /// Gets or sets the preselected sub view.
        /// </summary>
        /// <value>
        /// The preselected sub view.
        /// </value>
        public SubViews PreselectedSubView { get; internal set; }

        /// <summary>
        /// Current IFilterSettings
        /// </summary>
        private cFilterSettings CurrentFilterSettings { get; set; }

        /// <summary>
        /// Releases the page services
        /// </summary>
        public override void BeforePageIsClosed()
        {
            base.BeforePageIsClosed();

            // The static profile is cleared because XAML reads it without a DataContext and it
            // would otherwise outlive the page.
            CurrentPatientProfile = null;
            this.CurrentFilterSettings = null;

            this.moUIFilterSelectorService.CurrentFilterSettingsChanged -= this.MoFilterSelectorService_CurrentFilterSettingsChanged;
            this.moDateSelectionService.DateSelectionChanged -= this.MoDateSelectionService_DateSelectionChanged;
            this.moUIPatientService.ActivePatientChanged -= this.MoUIPatientService_ActivePatientChanged;
            this.moUISynchService.PatientSyncCompleted -= this.MoUISynchService_PatientSyncCompleted;
            this.moUIDeviceImportService.ImportCompleted -= this.MoUIDeviceImportService_ImportCompleted;

            this.DateControl = null;

            // Clearing empties the lists in place, so any remaining holder of these lists sees
            // them empty as well.
            this.mcolEventsForChronologicalViewInSelectedDateRange?.Clear();
            this.mcolEventsForLogbookViewInSelectedDateRange?.Clear();
            this.CurrentView = null;
        }

        /// <summary>
        /// Handels the CurrentFilterSettingsChanged event of the moFilterSelectorService control.
        /// </summary>
        /// <param name="poSender">The po sender.</param>
        /// <param name="poNewFilterSettings">The new filter settings event parameters.</param>
        private void MoFilterSelectorService_CurrentFilterSettingsChanged(object poSender, cFilterSettings poNewFilterSettings)
        {
            aLogger.LogDebug(this, "Starting CurrentFilterSettingsChanged, this will call reloadEventData soon.");

            // Compares against the settings held before this change; CurrentFilterSettings must
            // already be set, otherwise this throws.
            bool lbManualGlucoseMeasurementsChanged = ! (this.CurrentFilterSettings.ShowManualGlucoseEntries == poNewFilterSettings.ShowManualGlucoseEntries);
            bool lbDeviceGlucoseMeasurementsChanged = ! (this.CurrentFilterSettings.ShowDeviceGlucoseEntries == poNewFilterSettings.ShowDeviceGlucoseEntries);

            // Event type 1 is added to or removed from the tracked list to follow the device
            // glucose filter, and type 2 below to follow the manual glucose filter.
            if (lbDeviceGlucoseMeasurementsChanged)
            {
                moCurrentPatientProfile.ListOfTrackedEventTypeIDs = UpdateEventTrackListForCurrentPatientFromFilterChange(
                    1,
                    poNewFilterSettings.ShowDeviceGlucoseEntries,
                    moCurrentPatientProfile.ListOfTrackedEventTypeIDs);
            }

            if (lbManualGlucoseMeasurementsChanged)
            {
                moCurrentPatientProfile.ListOfTrackedEventTypeIDs = UpdateEventTrackListForCurrentPatientFromFilterChange(
                    2,
                    poNewFilterSettings.ShowManualGlucoseEntries,
                    moCurrentPatientProfile.ListOfTrackedEventTypeIDs);
            }

            // Non-short-circuit OR: both flags are plain booleans already computed, so the profile
            // is saved once when either changed.
            if (lbManualGlucoseMeasurementsChanged | lbDeviceGlucoseMeasurementsChanged)
            {
                // Uses the patient captured by the last LogbookFilterConditionsUpdated call; it
                // must have run before a filter change arrives.
                this.moCurrentPatient.PatientProfile = moCurrentPatientProfile;

                this.moUIPatientService.UpdateProfile(moCurrentPatientProfile);
            }

            // A copy is kept: the filter control hands over and keeps editing its own instance.
            this.CurrentFilterSettings = this.moUIFilterSelectorService.GetCurrentFilterSettings();

            // Passing true allows the loading dialog for ranges longer than 29 days.
            this.ReloadEventData(true);
        }

        /// <summary>
        /// Updates current patient event track list
        /// </summary>
        /// <param name="piEventTypeID">
        /// eventtype id 
        /// </param>
        /// <param name="pbNewValue">
        /// new (tracked) value
        /// </param>
        /// <param name="pcolEventTypeList">
        /// patient profile
        /// </param>
        /// <returns>updated patient event type tracking list</returns>
        private List<int> UpdateEventTrackListForCurrentPatientFromFilterChange(
            int piEventTypeID,
            bool pbNewValue,
            List<int> pcolEventTypeList)
        {
            // Adds when tracking is switched on and the ID is absent, keeps an ID already
            // present, and removes when tracking is switched off. The list passed in is
            // changed in place and returned.
            if (pbNewValue)
            {
                if (!pcolEventTypeList.Contains(piEventTypeID))
                {
                    pcolEventTypeList.Add(piEventTypeID);
                }
            }
            else
            {
                pcolEventTypeList.Remove(piEventTypeID);
            }

            return pcolEventTypeList;
        }

        /// <summary>
        /// Called when view is loaded.
        /// </summary>
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
        }

        /// <summary>
        /// Filter for log book.
        /// </summary>
        /// <param name="poEvents">
        /// The events.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable"/>.
        /// </returns>
        private IEnumerable<cEvent> FilterForLogBook(IEnumerable<cEvent> poEvents)
        {
            return poEvents
                    .Where(loEvent => !(loEvent.IsInvisibleForLogBook()))
                    .Where(loEvent => !(loEvent is cEventCgm));
        }

        /// <summary>
        /// Handles the update of an event
        /// </summary>
        /// <param name="poUpdatedEvent">event containing new values</param>
        /// <param name="poOldEvent">Old event which should be updated</param>
        public void UpdateEvent(cEvent poUpdatedEvent, cEvent poOldEvent)
        {
            this.moEventService.UpdateEvent(poUpdatedEvent, poOldEvent.EventDateTime);
            // The old event is removed by reference; if the instance is not in a list nothing is
            // removed but the updated event is still added, and it goes into the logbook list
            // whatever its type.
            this.mcolEventsForChronologicalViewInSelectedDateRange.Remove(poOldEvent);
            this.mcolEventsForChronologicalViewInSelectedDateRange.Add(poUpdatedEvent);

            this.mcolEventsForLogbookViewInSelectedDateRange.Remove(poOldEvent);
            this.mcolEventsForLogbookViewInSelectedDateRange.Add(poUpdatedEvent);

            this.moChronologicalViewModle = null;
            this.moLogbookViewModel = null;
            this.SetView(this.SelectedView);
        }

        /// <summary>
        /// Gets an <see cref="cManagePatientEvent"/> for updating a certain event
        /// </summary>
        /// <param name="poEvent">event which should be updated</param>
        /// <returns>the view model</returns>
        public cManagePatientEvent GetEditEventWindowViewModel(cEvent poEvent)
        {
            cDatePickerControl loDatePicker = new cDatePickerControl(this.LanguageService, moFormatting, this.moDateTimeService);
            cTimePickerControl loTimePicker = new cTimePickerControl(this.LanguageService, this.moExecutionContext.GetUserPreferences().PreferredTimeFormat, moFormatting, 1);

            // Uses moCurrentPatient from the last reload, which must have run first.
            cGenericTypeCollection<cEventType> loPatientEventTypes = this.moEventService.GetPatientEditableEventTypes(this.moCurrentPatient.Id);


            // Only manual entries whose type the patient may edit get an editor; otherwise null is
            // returned and callers must handle it.
            if (!(poEvent.EventSourceIsManualEntry &&
                loPatientEventTypes.TypeDefinitions.Any(x => x.Id == poEvent.EventTypeId)))
            {
                return null;
            }

            cManagePatientEvent loEditPatientEventViewModel = new cManagePatientEvent(
                loPatientEventTypes,
                loDatePicker,
                loTimePicker,
                this.moDateTimeService,
                poEvent,
                this.moExecutionContext.GetUserPreferences().PreferredBloodGlucoseUnit,
                this.moExecutionContext.GetUserPreferences().PreferredNutritionUnit,
                moFormatting,
                MylifeTranslationDesigner.GetString("DataEntry"),
                this.moAuditlogService,
                this.moCurrentPatient,
                this.IsClinicMode);

            return loEditPatientEventViewModel;
        }

        /// <summary>
        /// apply current filter settings to controll
        /// </summary>
        /// <param name="pbDisplayDialog">
        /// should dialog be displayed
        /// </param>
        private void LogbookFilterConditionsUpdated(bool pbDisplayDialog = true)
        {
            this.moCurrentPatient = this.moUIPatientService.GetActivePatient().Patient;

            // Stops for an empty patient ID, a missing profile or no filter settings; the
            // remaining lines only alter the local parameter.
            if (this.moCurrentPatient.Id.Equals(Guid.Empty) ||
                this.moCurrentPatient.PatientProfile == null ||
                this.CurrentFilterSettings == null)
            {
                return;
            }

            if (this.mbIgnoreBloodGlucoseFilterLoadingDialog)
            {
                pbDisplayDialog = false;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="cManagePatientEvent"/> class.
        /// </summary>
        /// <returns>the event editor viewmodel</returns>
        public cManagePatientEvent GetAddEventWindowViewModel()
        {
            cPatientPresenter loPatient = moUIPatientService.GetActivePatient();

            cDatePickerControl loDatePicker = new cDatePickerControl(this.LanguageService, moFormatting, this.moDateTimeService);
            cTimePickerControl loTimePicker = new cTimePickerControl(this.LanguageService, this.moExecutionContext.GetUserPreferences().PreferredTimeFormat, moFormatting, 5);

            cEditEventVM loNewEvent = new cEditEventVM()
            {
                PatientId = loPatient.Patient.Id
            };

            cManagePatientEvent loVMa = null;

            try
            {
                // On failure the exception is logged and shown, and null is returned.
                loVMa = new cManagePatientEvent(
                    this.moEventService.GetPatientEditableEventTypes(loPatient.Patient.Id),
                    loDatePicker,
                    loTimePicker,
                    this.moDateTimeService,
                    loNewEvent,
                    this.moExecutionContext.GetUserPreferences().PreferredBloodGlucoseUnit,
                    this.moExecutionContext.GetUserPreferences().PreferredNutritionUnit,
                    moFormatting,
                    MylifeTranslationDesigner.GetString("DataEntry"),
                    this.moAuditlogService,
                    this.moCurrentPatient,
                    this.IsClinicMode);
            }
            catch(Exception ex)
            {
                aLogger.LogException(this, ex);
                this.moMessagingService.DisplayException(ex, true);
            }

            return loVMa;
        }

        /// <summary>
        /// Saves the new event to all sub viewmodels
        /// </summary>
        /// <param name="poEvent">event to save</param>
        public void SaveNewEvent(cEvent poEvent)
        {
            this.moEventService.AddEvent(poEvent);

            DateTime leDateTime = this.moDateTimeService.InstantToDateTime(poEvent.EventDateTime);

            // The event is stored first, then added to the in-memory lists only when it falls
            // inside the selected date range.
            if (!this.moDateSelectionService.DateIsInCurrentRange(leDateTime))
            {
                return;
            }

            this.mcolEventsForChronologicalViewInSelectedDateRange.Add(poEvent);
            // The logbook list only takes the fixed logbook event types, matching the query used
            // in ReloadEventData.
            if (this.mcolAllLogbookViewEvents.Contains(poEvent.EventTypeId))
            {
                this.mcolEventsForLogbookViewInSelectedDateRange.Add(poEvent);
            }

            cPatientPresenter loPatient = moUIPatientService.GetActivePatient();

            var loPatientEventTypeCollection = this.moEventService.GetPatientEventTypes(loPatient.Patient.Id);
             
            eBloodGlucoseUnit lePreferredBGUnit;

            eNutritionUnit loPRefferedNutrition;

            cUserPreferences loPref = this.moExecutionContext.GetUserPreferences();

             lePreferredBGUnit = loPref.PreferredBloodGlucoseUnit;
             loPRefferedNutrition = loPref.PreferredNutritionUnit;

            cEventPresenter loNewEvent = new cEventPresenter(
                poEvent,
                moFormatting,
                this.moDateTimeService,
                loPatientEventTypeCollection,
                lePreferredBGUnit,
                loPRefferedNutrition);
            
            // An existing chronological view is updated in place; the logbook grid is always
            // rebuilt, but only now if it is the visible view.
            if (this.moChronologicalViewModle != null)
            {
                this.moChronologicalViewModle.EventAdded(loNewEvent);
            }

            this.moLogbookViewModel = null;
            if (this.SelectedView == LogbookView.Logbook)
            {
                this.SetView(LogbookView.Logbook);
            }
        }

        /// <summary>
        /// Gets an instance of <see cref="cPatientEventTypes"/> used to manage patient event types
        /// </summary>
        /// <returns>ViewModel to show</returns>
        public cPatientEventTypes GetPatientEventTypesViewModel()
        {
            cPatientEventTypes loResult = new cPatientEventTypes(
                this.moApplicationService,
                this.moCurrentPatient.PatientProfile,
                this.moPatientService,
                this.moMessagingService,
                this.moEventService);
            // Handlers are attached to each new instance and never detached here, so each handler
            // checks IsCurrentPage first.
            loResult.PatientEventTypesChangedEvent += this.OnPatientEventTypesChangedEvent;
            loResult.OnPatientEventTypeTrackChanged += this.loResult_OnPatientEventTypeTrackChanged;

            return loResult;
        }

        /// <summary>
        /// Handels the OnPatientEventTypeTrackChanged event of the loResult control.
        /// </summary>
        /// <param name="piEventTypeId">The id of the new or updated EventType.</param>
        /// <param name="pbNewTrackStatus">The new track status of the Eventtype</param>
        void loResult_OnPatientEventTypeTrackChanged(int piEventTypeId, bool pbNewTrackStatus)
        {
            if (!this.IsCurrentPage)
            {
                return;
            }

            this.moUIFilterSelectorService.ApplyPatientEventTypeIdTrak(moCurrentPatientProfile.ListOfTrackedEventTypeIDs);
            this.CurrentFilterSettings = this.moUIFilterSelectorService.GetCurrentFilterSettings();
            // An ID of -1 triggers a full reload; untracking a type removes its events from the
            // chronological list without querying again; tracking a type reloads so its events are
            // fetched.
            if (piEventTypeId == -1)
            {
                this.LogbookFilterConditionsUpdated();
                this.ReloadEventData(false);
            }
            else if (!pbNewTrackStatus)
            {
                this.mcolEventsForChronologicalViewInSelectedDateRange.RemoveAll(x => x.EventTypeId == piEventTypeId);
                this.moChronologicalViewModle = null;
                this.moLogbookViewModel = null;
                this.SetView(this.SelectedView);
            }
            else
            {
                this.ReloadEventData(false);
            }
        }

        private void OnPatientEventTypesChangedEvent(object sender, EventArgs e)
        {

            if (!this.IsCurrentPage)
            {
                return;
            }

            this.LogbookFilterConditionsUpdated(false);
        }
    }
}
