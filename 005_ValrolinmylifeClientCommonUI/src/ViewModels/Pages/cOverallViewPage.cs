/*
 * View model for the overall view page: it builds chart data and statistics for the active patient
 * over the selected date range and current filter. BeforePageIsDisplayed seeds DateSelected and
 * CurrentPatientPresenter from their services and subscribes to filter, date, patient, sync and
 * import events. BeforePageIsClosed removes those subscriptions. Every handler, the view-loaded
 * hook and the display-values command funnel into LoadDataForCurrentSettings, which replaces
 * ChartData, Statistics and IsCGMModeActive in one pass. Loading reads DateSelected and
 * CurrentPatientPresenter, so both must be set before the first load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Client.CommonUI.Converter;
using Valrolin.mylife.Client.Charts.Charts;
using GalaSoft.MvvmLight.Command;
using Valrolin.mylife.Client.Services.Reports;
using Valrolin.mylife.Client.CommonUI.Messages;


namespace Valrolin.mylife.Client.CommonUI.ViewModels.Pages
{
    public class cOverallViewPage : cPageViewModelBase
    {
        private readonly cDateTimeService mbDateTimeService;
        private readonly iEventService moEventService;
        private iMessageService moMessageService;
        private iUIFilterSelectorService moUIFilterSelector;
        private iUIDateSelectionService moDateSelectionService;
        private IExecutionContext moExecutionContext;
        private iUIPatientService moUIPatientService;
        private iUIChartAndStatisticsDataService moUIChartDataAndStatisticsService;
        private readonly iUISynchService moUISynchService;
        private readonly iUIDeviceImportService moUIDeviceImportService;
        /// <summary>
        /// Range the page shows; each reload reads DateFrom and DateTo from it.
        /// </summary>
        private SelectedDateServiceModel moDateSelected;
        private eDayByDaySelectedView meSelectedChart;
        /// <summary>
        /// Copied into each new ChartData. Changing it does not reload on its own; the reload
        /// happens through DisplayValuesRelayCommand.
        /// </summary>
        private bool mbDisplayValues;

        /// <summary>
        /// Only stores the services. Nothing is subscribed here, so data flows only between
        /// BeforePageIsDisplayed and BeforePageIsClosed.
        /// </summary>
        public cOverallViewPage(IExecutionContext poExecutionContext, cLanguageService poLanguage, global::Valrolin.mylife.Core.Common.Tools.iFormatting poFormatting, iEventService pEventService, cDateTimeService pDateTimeService, iMessageService poMessageService, iUIPatientService poUiPatientService, iUIFilterSelectorService poFilterSelectorService, iUIDateSelectionService poDateSelectionService, iUIChartAndStatisticsDataService poUIChartDataAndStatisticsService, iUISynchService poUISynchService, iUIDeviceImportService poUIDeviceImportService)
           : base(poLanguage, poFormatting, poUiPatientService, poFilterSelectorService)
        {
            gj = poFormatting;
            moUIFilterSelector = poFilterSelectorService;
            moMessageService = poMessageService;
            moEventService = pEventService;
            mbDateTimeService = pDateTimeService;
            moExecutionContext = poExecutionContext;
            moUIPatientService = poUiPatientService;
            moUIChartDataAndStatisticsService = poUIChartDataAndStatisticsService;
            moUISynchService = poUISynchService;
            moUIDeviceImportService = poUIDeviceImportService;
            
            moDateSelectionService = poDateSelectionService;
        }
        public SelectedDateServiceModel DateSelected
        {
            get { return moDateSelected; }
            // Notifies twice, first with null and then with the new value, so listeners re-read
            // the range even when the same object is assigned again.
            set
            {
                moDateSelected = null;
                RaisePropertyChanged(nameof(DateSelected));
                moDateSelected = value;
                RaisePropertyChanged(nameof(DateSelected));
            }
        }

        public eDayByDaySelectedView SelectedChart
        {
            get { return meSelectedChart; }
            set
            {
                meSelectedChart = value;
            }
        }

        public global::Valrolin.mylife.Core.Common.Tools.iFormatting Formatting
        {
            get { return gj; }
        }

        public override string GetPageName()
        {
            return MylifeTranslationDesigner.GetString("OverallView");
        }

        public override eHelpMark HelpMark
        {
            get { return eHelpMark.OverallViewPage; }
        }

        public bool DisplayValues
        {
            get { return mbDisplayValues; }
            set { mbDisplayValues = value; }
        }

        /// <summary>
        /// Each read builds a new command whose action reloads everything, so ChartData is rebuilt
        /// with the current DisplayValues flag.
        /// </summary>
        public RelayCommand DisplayValuesRelayCommand
        {
            get
            {
                return new RelayCommand(DisplayValuesChanged);
            }
        }

        private void DisplayValuesChanged()
        {
            LoadDataForCurrentSettings();
        }

        /// <summary>
        /// The base hook runs first. The date range and patient are seeded from the services here
        /// because LoadDataForCurrentSettings dereferences both.
        /// </summary>
        public override void BeforePageIsDisplayed()
        {
            base.BeforePageIsDisplayed();
            moUIFilterSelector.CurrentFilterSettingsChanged += MoFilterSelectorService_CurrentFilterSettingsChanged;

            // Seeded before subscribing, so a later DateSelectionChanged overwrites this snapshot.
            DateSelected = moDateSelectionService.GetCurrentDateRange();
            moDateSelectionService.DateSelectionChanged += MoDateSelectionService_DateSelectionChanged;

            CurrentPatientPresenter = moUIPatientService.GetActivePatient();
            moUIPatientService.PatientDataChanged += MoUIPatientService_PatientDataChanged;
            moUIPatientService.ActivePatientChanged += MoUIPatientService_ActivePatientChanged;
            moUISynchService.PatientSyncCompleted += MoUISynchService_PatientSyncCompleted;
            moUIDeviceImportService.ImportCompleted += MoUIDeviceImportService_ImportCompleted;
        }

        private void MoUIDeviceImportService_ImportCompleted()
        {
            LoadDataForCurrentSettings();
        }

        /// <summary>
        /// Presenter and date range are both refreshed before the reload, since the load reads
        /// both.
        /// </summary>
        private void MoUIPatientService_ActivePatientChanged(cPatientPresenter poChangedPatient)
        {
            CurrentPatientPresenter = poChangedPatient;
            DateSelected = moDateSelectionService.GetCurrentDateRange();
            LoadDataForCurrentSettings();
        }

        private void MoUIPatientService_PatientDataChanged()
        {
            LoadDataForCurrentSettings();
        }

        private void MoDateSelectionService_DateSelectionChanged(object poSender, SelectedDateServiceModel poSelectedRange)
        {
            DateSelected = poSelectedRange;
            LoadDataForCurrentSettings();
        }

        /// <summary>
        /// Only a successful sync triggers a reload; any other state leaves the shown data as it
        /// is.
        /// </summary>
        private void MoUISynchService_PatientSyncCompleted(eCloudSyncState peCloudSyncState)
        {
            if (peCloudSyncState == eCloudSyncState.Successful)
            {
                LoadDataForCurrentSettings();
            }
        }


        /// <summary>
        /// Removes, one for one, each handler added in BeforePageIsDisplayed. A subscription added
        /// there without a removal here would keep a closed page reloading.
        /// </summary>
        public override void BeforePageIsClosed()
        {
            base.BeforePageIsClosed();
            moUIFilterSelector.CurrentFilterSettingsChanged -= MoFilterSelectorService_CurrentFilterSettingsChanged;
            moDateSelectionService.DateSelectionChanged -= MoDateSelectionService_DateSelectionChanged;
            moUIPatientService.PatientDataChanged -= MoUIPatientService_PatientDataChanged;
            moUIPatientService.ActivePatientChanged -= MoUIPatientService_ActivePatientChanged;
            moUISynchService.PatientSyncCompleted -= MoUISynchService_PatientSyncCompleted;
            moUIDeviceImportService.ImportCompleted -= MoUIDeviceImportService_ImportCompleted;
        }

        private void MoFilterSelectorService_CurrentFilterSettingsChanged(object poSender, cFilterSettings poNewFilterSettings)
        {
            LoadDataForCurrentSettings();
        }

        private cPatientPresenter moCurrentPatientPresenter;

        public cPatientPresenter CurrentPatientPresenter
        {
            get { return moCurrentPatientPresenter; }
            set
            {
                moCurrentPatientPresenter = value;
                RaisePropertyChanged();
            }
        }

        protected override void OnViewLoaded()
        {
            LoadDataForCurrentSettings();
        }

        private cMylifeChartData moChartData;
        public cMylifeChartData ChartData
        {
            get { return moChartData; }
            set
            {
                moChartData = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// When the active patient is the null patient, all three outputs are cleared. Otherwise a
        /// predicate is built from the profile, filter settings, date service and the event types
        /// for the range. Events matching it are fetched for the patient between the local dates,
        /// wrapped into a new ChartData, and the same array is passed to the statistics service, so
        /// chart and statistics come from one event set.
        /// </summary>
        private void LoadDataForCurrentSettings()
        {
            if (CurrentPatientPresenter.Patient.Id == moUIPatientService.NullPatient.Patient.Id)
            {
                //no real patient is active: nothing to show
                ChartData = null;
                Statistics = null;
                IsCGMModeActive = false;
                return;
            }

            // A missing bound becomes DateTime.MinValue; for example, a range with no DateTo
            // queries up to MinValue.
            DateTime loParamDateFrom = DateSelected.DateFrom.GetValueOrDefault(DateTime.MinValue);
            DateTime loParamDateTo = DateSelected.DateTo.GetValueOrDefault(DateTime.MinValue);

            // The event-type list depends on the range, so the predicate is rebuilt on every load.
            Predicate<Data.Entities.cEventDTO> loDataSourcePredicate = cDataSourcePredicates.GetEventsWithGivenEventTypeIDsQuery(
                CurrentPatientPresenter.Patient.PatientProfile,
                moUIFilterSelector.GetCurrentFilterSettings(),
                mbDateTimeService,
                moUIChartDataAndStatisticsService.GetEventTypesForOverallView(loParamDateFrom, loParamDateTo).ToArray()
            );

            // Bounds are converted to local dates for the query; the predicate then narrows the
            // events within that span.
            cEvent[] loEvents = moEventService.GetEventsMatching(CurrentPatientPresenter.Patient.Id, mbDateTimeService.DateTimeToLocalDate(loParamDateFrom), mbDateTimeService.DateTimeToLocalDate(loParamDateTo), loDataSourcePredicate);

            // A fresh object is assigned on every load, so the ChartData notification always
            // carries the new data.
            ChartData = new cMylifeChartData
            {
                DateFrom = loParamDateFrom,
                DateTo = loParamDateTo,
                EventList = loEvents.ToList(),
                FilterSettings = moUIFilterSelector.GetCurrentFilterSettings(),
                PatientProfile = CurrentPatientPresenter.Patient.PatientProfile,
                PatientTherapy = CurrentPatientPresenter.Patient.PatientTherapy,
                UserPreferences = moExecutionContext.GetUserPreferences(),
                Formatting = Formatting,
                DateTimeService = mbDateTimeService,
                DisplayValues = DisplayValues,
                IsCGMMode = CurrentPatientPresenter.IsCGMModeActive(),
                IsPenMode = IsPatientPenMode(CurrentPatientPresenter.Patient)
            };

            // Units, date and time formats for the statistics come from the user preferences read
            // at load time.
            var loUserPreferences = moExecutionContext.GetUserPreferences();
            //use those events to calc stats and show them
            Statistics = moUIChartDataAndStatisticsService.GetStatisticsResultsFor(
                loEvents,
                loParamDateFrom,
                loParamDateTo,
                loUserPreferences.PreferredNutritionUnit,
                loUserPreferences.PreferredBloodGlucoseUnit,
                moUIFilterSelector.GetCurrentFilterSettings(),
                moUIPatientService.GetActivePatient().Patient.PatientProfile,
                loUserPreferences.DateFormat,
                loUserPreferences.PreferredTimeFormat,
                moUIChartDataAndStatisticsService.GetStatisticTypesForOverallView(),
                CurrentPatientPresenter.IsCGMModeActive(),
                loUserPreferences
            );

            // Set after the statistics, so views bound to this flag see it change together with
            // the new results.
            IsCGMModeActive = CurrentPatientPresenter.IsCGMModeActive();
        }
        
        /// <summary>
        /// Pen mode means the MDI therapy type; every other therapy type gives false.
        /// </summary>
        private bool IsPatientPenMode(cPatient poPatient)
        {
            return poPatient.PatientTherapy.DiabetesTherapyType == global::Valrolin.mylife.Core.Common.eDiabetesTherapyType.MDI;
        }

        private cStatisticsResult moStatistics;
        public cStatisticsResult Statistics
        {
            get { return moStatistics; }
            set
            {
                moStatistics = value;
                RaisePropertyChanged();
            }
        }


        private bool mbIsCGMModeActive;
        public bool IsCGMModeActive
        {
            get { return mbIsCGMModeActive; }
            set
            {
                mbIsCGMModeActive = value;
                RaisePropertyChanged();
            }
        }
    }
}
