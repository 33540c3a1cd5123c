/*
 * Builds chart data that compares two date ranges of the active patient's events for a trend
 * report. On display, the page takes both ranges and the patient from the UI services and
 * subscribes to filter, range, patient, sync and import events, plus an MVVM Light messenger
 * message that switches between average and median. Every trigger runs ApplyCurrentFilter. That
 * method applies one event query to both ranges and replaces ChartData with both event lists and
 * the display flags. Closing the page clears the stored ranges and patient and removes every
 * subscription.
 */
using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.Messages;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.Charts.Charts;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using System.Linq;
using Valrolin.mylife.Core.Common.Tools;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Pages
{
    public class cTrendReportPage : cPageViewModelBase
    {

        #region private members
        private IExecutionContext moExecutionContext;
        private readonly iEventService moEventService;
        private readonly cDateTimeService moDateTimeService;
        private iMessageService moMessageService;
        private iUIFilterSelectorService moUIFilterSelector;
        private iUIDateSelectionService moDateSelectionService;
        private iUIPatientService moUIPatientService;
        private iUIChartAndStatisticsDataService moUIChartDataAndStatisticsService;
        private readonly iUISynchService moUISynchService;
        private readonly iUIDeviceImportService moUIDeviceImportService;
        /// <summary>
        /// Second comparison range. ApplyCurrentFilter reads both its bounds with .Value, so both
        /// must be set before a reload with a real patient.
        /// </summary>
        private SelectedDateServiceModel moSecondaryDateSelected;
        private SelectedDateServiceModel moDateSelected;
        private cMylifeChartData moChartData;
        private bool mbDisplayValues;
        /// <summary>
        /// Chooses between Average and Median in the chart data. It is set only from the messenger
        /// message and defaults to false, which means Median.
        /// </summary>
        private bool mbDisplayAverageData;
        private cPatientPresenter moCurrentPatientPresenter;
        #endregion



        public cTrendReportPage(IExecutionContext poExecutionContext,
                                      cLanguageService poLanguage,
                                      iFormatting poFormatting,
                                      iEventService poEventService,
                                      cDateTimeService poDateTimeService,
                                      iMessageService poMessageService,
                                      iUIPatientService poUiPatientService,
                                      iUIFilterSelectorService poFilterSelectorService,
                                      iUIDateSelectionService poDateSelectionService,
                                      iUIChartAndStatisticsDataService poUIChartDataAndStatisticsService,
                                      iUISynchService poUISynchService,
                                      iUIDeviceImportService poUIDeviceImportService)
            : base(poLanguage, poFormatting, poUiPatientService, poFilterSelectorService)
        {
            moUIFilterSelector = poFilterSelectorService;
            moEventService = poEventService;
            moDateTimeService = poDateTimeService;
            moMessageService = poMessageService;
            moDateSelectionService = poDateSelectionService;
            moUIPatientService = poUiPatientService;
            moExecutionContext = poExecutionContext;
            moUIChartDataAndStatisticsService = poUIChartDataAndStatisticsService;
            moUISynchService = poUISynchService;
            moUIDeviceImportService = poUIDeviceImportService;
        }

        #region public properties

        /// <summary>
        /// Always true for this page. The page compares two ranges, unlike the single-range day
        /// view.
        /// </summary>
        public bool SecondaryDateRangeNeeded
        {
            get { return true; }
        }

        public SelectedDateServiceModel SecondaryDateSelected
        {
            get { return moSecondaryDateSelected; }
            set
            {
                moSecondaryDateSelected = value;
                RaisePropertyChanged(nameof(SecondaryDateSelected));
            }
        }

        public SelectedDateServiceModel DateSelected
        {
            get { return moDateSelected; }
            set
            {
                moDateSelected = value;
                RaisePropertyChanged(nameof(DateSelected));
            }
        }


        public cMylifeChartData ChartData
        {
            get
            {
                return moChartData;
            }
            set
            {
                moChartData = value;
                RaisePropertyChanged(nameof(ChartData));
            }
        }

        public bool DisplayValues
        {
            get { return mbDisplayValues; }
            set
            {
                mbDisplayValues = value;
                RaisePropertyChanged(nameof(DisplayValues));
            }
        }

        public bool DisplayAverageData
        {
            get { return mbDisplayAverageData; }
            set
            {
                mbDisplayAverageData = value;
                RaisePropertyChanged(nameof(DisplayAverageData));
            }
        }


        /// <summary>
        /// Each read returns a new command that reruns ApplyCurrentFilter, so a changed
        /// DisplayValues is copied into new chart data.
        /// </summary>
        public RelayCommand DisplayValuesRelayCommand
        {
            get { return new RelayCommand(ApplyCurrentFilter); }
        }

        #endregion

        #region event handler
        /// <summary>
        /// Reads both ranges and the patient before subscribing, because ApplyCurrentFilter
        /// dereferences all three. Each call adds handlers and a messenger registration;
        /// BeforePageIsClosed must run between calls, or events would trigger duplicate reloads.
        /// </summary>
        public override void BeforePageIsDisplayed()
        {
            base.BeforePageIsDisplayed();

            DateSelected = moDateSelectionService.GetCurrentDateRange();
            SecondaryDateSelected = moDateSelectionService.GetCurrentSecondDateRange();
            CurrentPatientPresenter = moUIPatientService.GetActivePatient();

            moUIFilterSelector.CurrentFilterSettingsChanged        += MoFilterSelectorService_CurrentFilterSettingsChanged;
            moDateSelectionService.BothRangesChanged               += MoDateSelectionService_BothRangesChanged;
            moDateSelectionService.DateSelectionChanged            += MoDateSelectionService_FirstDateSelectionChanged;
            moDateSelectionService.SecondDateSelectionChanged      += MoDateSelectionService_SecondDateSelectionChanged;
            moUIPatientService.ActivePatientChanged                += MoUIPatientService_ActivePatientChanged;
            moUIPatientService.PatientDataChanged                  += MoUIPatientService_PatientDataChanged;
            moUISynchService.PatientSyncCompleted                  += MoUISynchService_PatientSyncCompleted;
            moUIDeviceImportService.ImportCompleted                += MoUIDeviceImportService_ImportCompleted;
            // The message carries an int. Only the value equal to eAverageOrMedian.Average turns
            // on average data; any other value selects median.
            Messenger.Default.Register<cAverageOrMedianDataMessage>(this, (message) => SelectedDataTypeChanged(message.AverageOrMedianValue));
        }

        private void MoUIDeviceImportService_ImportCompleted()
        {
            ApplyCurrentFilter();
        }

        private void SelectedDataTypeChanged(int piAverageOrMedianValue)
        {
            // Example: a value of (int)eAverageOrMedian.Average sets true, and the reload writes
            // Average into AverageOrMedianSelected; any other value sets false and Median is
            // written.
            DisplayAverageData = (piAverageOrMedianValue == (int)eAverageOrMedian.Average);
            ApplyCurrentFilter();
        }

        private void MoDateSelectionService_FirstDateSelectionChanged(object sender, SelectedDateServiceModel e)
        {
            DateSelected = e;
            ApplyCurrentFilter();
        }

        /// <summary>
        /// Replaces only the secondary range. The primary range keeps its stored value for the
        /// reload.
        /// </summary>
        private void MoDateSelectionService_SecondDateSelectionChanged(object sender, SelectedDateServiceModel e)
        {
            SecondaryDateSelected = e;
            ApplyCurrentFilter();
        }

        /// <summary>
        /// Refreshes both ranges together with the patient, so the reload queries the ranges the
        /// date service now reports.
        /// </summary>
        private void MoUIPatientService_ActivePatientChanged(cPatientPresenter poChangedPatient)
        {
            CurrentPatientPresenter = poChangedPatient;
            DateSelected = moDateSelectionService.GetCurrentDateRange();
            SecondaryDateSelected = moDateSelectionService.GetCurrentSecondDateRange();
            ApplyCurrentFilter();
        }

        private void MoUIPatientService_PatientDataChanged()
        {
            ApplyCurrentFilter();
        }

        /// <summary>
        /// The array is read by position: index 0 is the primary range and index 1 is the secondary
        /// range. Both are stored before a single reload, rather than reloading twice.
        /// </summary>
        private void MoDateSelectionService_BothRangesChanged(object sender, SelectedDateServiceModel[] e)
        {
            DateSelected = e[0];
            SecondaryDateSelected = e[1];
            ApplyCurrentFilter();
        }

        /// <summary>
        /// Reloads only when the sync state is Successful.
        /// </summary>
        private void MoUISynchService_PatientSyncCompleted(eCloudSyncState peCloudSyncState)
        {
            if (peCloudSyncState == eCloudSyncState.Successful)
            {
                ApplyCurrentFilter();
            }
        }

        /// <summary>
        /// Clears the stored ranges and patient before detaching handlers. Because
        /// ApplyCurrentFilter dereferences these without null checks, a reload after this point
        /// would need BeforePageIsDisplayed first. Unregister removes this page's registrations for
        /// the average/median message type.
        /// </summary>
        public override void BeforePageIsClosed()
        {
            base.BeforePageIsClosed();

            DateSelected = null;
            SecondaryDateSelected = null;
            CurrentPatientPresenter = null;

            moUIFilterSelector.CurrentFilterSettingsChanged   -= MoFilterSelectorService_CurrentFilterSettingsChanged;
            moDateSelectionService.BothRangesChanged          -= MoDateSelectionService_BothRangesChanged;
            moDateSelectionService.DateSelectionChanged       -= MoDateSelectionService_FirstDateSelectionChanged;
            moDateSelectionService.SecondDateSelectionChanged -= MoDateSelectionService_SecondDateSelectionChanged;
            moUIPatientService.ActivePatientChanged           -= MoUIPatientService_ActivePatientChanged;
            moUIPatientService.PatientDataChanged             -= MoUIPatientService_PatientDataChanged;
            moUISynchService.PatientSyncCompleted             -= MoUISynchService_PatientSyncCompleted;
            moUIDeviceImportService.ImportCompleted           -= MoUIDeviceImportService_ImportCompleted;
            Messenger.Default.Unregister<cAverageOrMedianDataMessage>(this);
        }

        private void MoFilterSelectorService_CurrentFilterSettingsChanged(object poSender, cFilterSettings poNewFilterSettings)
        {
            ApplyCurrentFilter();
        }

        #endregion

        #region overrides
        public override string GetPageName()
        {
            return MylifeTranslationDesigner.GetString("TrendReport");
        }

        public override eHelpMark HelpMark
        {
            get { return eHelpMark.TrendReportPage; }
        }

        public cPatientPresenter CurrentPatientPresenter
        {
            get
            {
                return moCurrentPatientPresenter;
            }
            set
            {
                moCurrentPatientPresenter = value;
                RaisePropertyChanged(nameof(CurrentPatientPresenter));
            }
        }

        /// <summary>
        /// Initial load when the view is loaded. It does not call the base OnViewLoaded.
        /// </summary>
        protected override void OnViewLoaded()
        {
            ApplyCurrentFilter();
        }
        #endregion

        /// <summary>
        /// Builds a single event query from the patient profile, the current filter and the
        /// trend-report event types, then runs it separately over the primary and secondary local
        /// date ranges. Both lists, both ranges and the display flags go into a new ChartData.
        /// CurrentPatientPresenter and both date selections must be non-null with all four dates
        /// set, or a NullReferenceException or InvalidOperationException results.
        /// </summary>
        private void ApplyCurrentFilter()
        {
            // The service's null patient, matched by Id, clears only ChartData and stops before
            // any date is read.
            if(CurrentPatientPresenter.Patient.Id == moUIPatientService.NullPatient.Patient.Id)
            {
                ChartData = null;
                return;
            }

            var loEventTypeIDArray = moUIChartDataAndStatisticsService.GetEventTypesForTrendReport();

            // .Value throws when a bound is missing; no MinValue fallback is applied here.
            DateTime loDateFrom = DateSelected.DateFrom.Value;
            DateTime loDateTo = DateSelected.DateTo.Value;

            DateTime loSecondaryDateFrom = SecondaryDateSelected.DateFrom.Value;
            DateTime loSecondaryDateTo = SecondaryDateSelected.DateTo.Value;

            var eventQuery = cDataSourcePredicates.GetEventsWithGivenEventTypeIDsQuery(
                CurrentPatientPresenter.Patient.PatientProfile,
                moUIFilterSelector.GetCurrentFilterSettings(),
                moDateTimeService,
                loEventTypeIDArray.ToArray());

            var eventList = moEventService.GetEventsMatching(CurrentPatientPresenter.Patient.Id,
                moDateTimeService.DateTimeToLocalDate(loDateFrom),
                moDateTimeService.DateTimeToLocalDate(loDateTo),
                eventQuery);

            // The same query object is reused, so both ranges use identical filter and event-type
            // criteria and differ only in dates.
            var secondaryEventList = moEventService.GetEventsMatching(CurrentPatientPresenter.Patient.Id,
                moDateTimeService.DateTimeToLocalDate(loSecondaryDateFrom),
                moDateTimeService.DateTimeToLocalDate(loSecondaryDateTo),
                eventQuery);



            // TrendreportAGP and IsCGMMode both come from the presenter's CGM state.
            // AverageOrMedianSelected converts the DisplayAverageData flag back to the enum's int
            // value.
            ChartData = new cMylifeChartData()
            {
                DateFrom = loDateFrom,
                DateTo = loDateTo,
                SecondaryDateFrom = loSecondaryDateFrom,
                SecondaryDateTo = loSecondaryDateTo,
                EventList = eventList.ToList(),
                SecondaryEventList = secondaryEventList.ToList(),
                FilterSettings = moUIFilterSelector.GetCurrentFilterSettings(),
                PatientProfile = CurrentPatientPresenter.Patient.PatientProfile,
                PatientTherapy = CurrentPatientPresenter.Patient.PatientTherapy,
                UserPreferences = moExecutionContext.GetUserPreferences(),
                Formatting = Formatting,
                DateTimeService = moDateTimeService,
                TrendreportAGP = CurrentPatientPresenter.IsCGMModeActive(),
                IsCGMMode = CurrentPatientPresenter.IsCGMModeActive(),
                DisplayValues = DisplayValues,
                AverageOrMedianSelected = (DisplayAverageData ? (int)eAverageOrMedian.Average : (int)eAverageOrMedian.Median)
            };
        }
    }
}
