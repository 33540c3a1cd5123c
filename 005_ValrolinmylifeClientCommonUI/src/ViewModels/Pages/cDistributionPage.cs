/*
 * Backs the distribution page by loading blood glucose events and distribution statistics for the
 * active patient over the selected date range, and exposing them as bindable chart data and
 * statistics. BeforePageIsDisplayed captures the active patient and date range, then subscribes to
 * filter, patient, date, sync and import events. Each of those events, plus the view loading,
 * funnels into LoadDataForCurrentSettings, which rebuilds everything from scratch.
 * BeforePageIsClosed removes the same handlers, so display and close calls must stay paired or
 * reloads would run more than once per event.
 */
using Autofac;
using System;
using System.Collections.Generic;
using System.Linq;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Report;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Services.Reports;
using Valrolin.mylife.Client.Charts.Charts;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Data.Entities;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Pages
{
    /// <summary>
    /// Page view model whose bound properties (Statistics, ChartData, IsCGMModeActive) are all
    /// replaced together on each reload rather than updated in place.
    /// </summary>
    public class cDistributionPage : cPageViewModelBase
    {
        #region privateMembers
        private iMessageService moMessageService;
        private readonly cDateTimeService mbDateTimeService;
        private readonly iEventService moEventService;
        /// <summary>
        /// Source of the current filter settings read on every reload; the same instance is exposed
        /// through Max3FilterAvailableFiterService.
        /// </summary>
        private cMax3FilterAvailableFiterService moUIFilterSelector;
        /// <summary>
        /// Patient whose data is loaded; set in BeforePageIsDisplayed and on active patient change,
        /// and must be set before any reload runs.
        /// </summary>
        private cPatient moCurrentPatient;
        private IExecutionContext moExecutionContext;
        private iUIPatientService moUIPAtientService;
        private iUIDateSelectionService moUIDateSelectionService;
        private iUIChartAndStatisticsDataService moUIChartAndStatisticsDataService;        
        private readonly iUISynchService moUISynchService;
        private readonly iUIDeviceImportService moUIDeviceImportService;

        private cStatisticsResult moStatistics;
        private cMylifeChartData moChartData;
        private bool mbIsCGMModeActive;
        #endregion privateMembers

        #region CTOR

        public cDistributionPage(
            IExecutionContext poExecutionContext,
            cLanguageService poLanguage,
            iFormatting poFormatting,
            iEventService pEventService,
            cDateTimeService pDateTimeService,
            iMessageService poMessageService,
            iUIPatientService poUiPatientService,
            cMax3FilterAvailableFiterService poFilterSelectorService,
            iUIDateSelectionService poUIDateSelectionService,
            iUIChartAndStatisticsDataService poUIChartAndStatisticsDataService,            
            iUISynchService poUISynchService,
            iUIDeviceImportService poUIDeviceImportService)
            : base(poLanguage, poFormatting, poUiPatientService, poFilterSelectorService)
        {
            moUIFilterSelector = poFilterSelectorService;
            moEventService = pEventService;
            mbDateTimeService = pDateTimeService;
            moMessageService = poMessageService;
            moExecutionContext = poExecutionContext;
            moUIDateSelectionService = poUIDateSelectionService;

            moUIPAtientService = poUiPatientService;
            moUIChartAndStatisticsDataService = poUIChartAndStatisticsDataService;            
            moUISynchService = poUISynchService;
            moUIDeviceImportService = poUIDeviceImportService;
        } 
        #endregion CTOR

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, including null in null patient
        /// mode.
        /// </summary>
        public cStatisticsResult Statistics
        {
            get { return moStatistics; }
            set { moStatistics = value; RaisePropertyChanged(() => Statistics); }
        }

        /// <summary>
        /// Carries no change notification; only LoadDataForCurrentSettings reads it, so replacing
        /// it alone does not refresh the view.
        /// </summary>
        public SelectedDateServiceModel SelectedDateRange { get; set; }

        public cMax3FilterAvailableFiterService Max3FilterAvailableFiterService
        {
            get { return moUIFilterSelector; }
            set { Set(() => Max3FilterAvailableFiterService, ref moUIFilterSelector, value); }
        }

        public cMylifeChartData ChartData { get { return moChartData; } set { moChartData = value; RaisePropertyChanged(() => ChartData); } }

        public bool IsCGMModeActive { get { return mbIsCGMModeActive; } set { mbIsCGMModeActive = value; RaisePropertyChanged(() => IsCGMModeActive); } }

        public override string GetPageName()
        {
            return MylifeTranslationDesigner.GetString("Distribution");
        }

        public override eHelpMark HelpMark
        {
            get
            {
                return eHelpMark.DistributionPage;
            }
        }

        /// <summary>
        /// Must run before OnViewLoaded or any handler, because the patient and date range captured
        /// here are dereferenced during reload.
        /// </summary>
        public override void BeforePageIsDisplayed()
        {
            base.BeforePageIsDisplayed();

            moUIFilterSelector.CurrentFilterSettingsChanged += MoFilterSelectorService_CurrentFilterSettingsChanged;
            moUIPAtientService.ActivePatientChanged += MoUIPAtientService_ActivePatientChanged;
            moUIPAtientService.PatientDataChanged += MoUIPAtientService_PatientDataChanged;
            moUIDateSelectionService.DateSelectionChanged += MoUIDateSelectionService_DateSelectionChanged;
            moUISynchService.PatientSyncCompleted += MoUISynchService_PatientSyncCompleted;
            moUIDeviceImportService.ImportCompleted += MoUIDeviceImportService_ImportCompleted;
            moCurrentPatient = moUIPAtientService.GetActivePatient().Patient;
            SelectedDateRange = moUIDateSelectionService.GetCurrentDateRange();
        }

        private void MoUIDeviceImportService_ImportCompleted()
        {
            LoadDataForCurrentSettings();
        }

        /// <summary>
        /// The new range is stored before reloading so the query uses it rather than the previous
        /// one.
        /// </summary>
        private void MoUIDateSelectionService_DateSelectionChanged(object sender, SelectedDateServiceModel e)
        {
            SelectedDateRange = e;
            LoadDataForCurrentSettings();
        }

        private void MoUIPAtientService_PatientDataChanged()
        {
            LoadDataForCurrentSettings();
        }

        /// <summary>
        /// The date range is re-read too, because the date service may hold a different range once
        /// the patient changes.
        /// </summary>
        private void MoUIPAtientService_ActivePatientChanged(ViewModels.EntityPresenters.cPatientPresenter poChangedPatient)
        {
            SelectedDateRange = moUIDateSelectionService.GetCurrentDateRange();
            moCurrentPatient = poChangedPatient.Patient;
            LoadDataForCurrentSettings();
        }

        /// <summary>
        /// Removes exactly the handlers added in BeforePageIsDisplayed, so a closed page stops
        /// reloading on service events.
        /// </summary>
        public override void BeforePageIsClosed()
        {
            base.BeforePageIsClosed();
            moUIFilterSelector.CurrentFilterSettingsChanged -= MoFilterSelectorService_CurrentFilterSettingsChanged;
            moUIPAtientService.ActivePatientChanged -= MoUIPAtientService_ActivePatientChanged;
            moUIPAtientService.PatientDataChanged -= MoUIPAtientService_PatientDataChanged;
            moUIDateSelectionService.DateSelectionChanged -= MoUIDateSelectionService_DateSelectionChanged;
            moUISynchService.PatientSyncCompleted -= MoUISynchService_PatientSyncCompleted;
            moUIDeviceImportService.ImportCompleted -= MoUIDeviceImportService_ImportCompleted;
        }

        private void MoFilterSelectorService_CurrentFilterSettingsChanged(
            object poSender,
            cFilterSettings poNewFilterSettings)
        { LoadDataForCurrentSettings(); }

        protected override void OnViewLoaded()
        {
            LoadDataForCurrentSettings();
        }

        /// <summary>
        /// Only a successful sync triggers a reload; any other sync state leaves the shown data
        /// untouched.
        /// </summary>
        private void MoUISynchService_PatientSyncCompleted(eCloudSyncState peCloudSyncState)
        {
            if (peCloudSyncState == eCloudSyncState.Successful)
            {
                LoadDataForCurrentSettings();
            }
        }

        /// <summary>
        /// Runs two queries over the same date range: blood glucose events for the chart, and the
        /// configured distribution event types for statistics.
        /// </summary>
        private void LoadDataForCurrentSettings()
        {
            // in null patient mode we show nothing on screen
            if (moCurrentPatient.Id == moUIPAtientService.NullPatient.Patient.Id)
            {
                // Clearing all three properties empties the chart and statistics view for the null
                // patient instead of leaving the previous patient's data on screen.
                ChartData = null;
                Statistics = null;                
                IsCGMModeActive = false;

                return;
            }

            // A missing bound becomes DateTime.MinValue through GetValueOrDefault, so a null
            // DateFrom widens the query back to the earliest date.
            DateTime dateFrom = SelectedDateRange.DateFrom.GetValueOrDefault();
            DateTime dateTo = SelectedDateRange.DateTo.GetValueOrDefault();

            // for chart we want only measurements/events
            var dataSourcePredicate =
                cDataSourcePredicates.GetEventsInAllDayWithGivenEventTypeIDsQuery(
                    cManufacturerEventTypes.GetBloodGlucoseEventTypes(), moUIFilterSelector.GetCurrentFilterSettings(),
                    mbDateTimeService);
            // Both bounds are converted to local dates before querying, so the range covers whole
            // days rather than exact times.
            cEvent[] measuredEvents = moEventService.GetEventsMatching(
                moCurrentPatient.Id,
                mbDateTimeService.DateTimeToLocalDate(dateFrom),
                mbDateTimeService.DateTimeToLocalDate(dateTo),
                dataSourcePredicate);

            // The statistics query uses the event types the chart service supplies for this view,
            // which may differ from the glucose types used for the chart.
            List<int> testTypeIDs = moUIChartAndStatisticsDataService.GetEventTypesForDistributionView();
            var statisticsDataSourcePredicate =
               cDataSourcePredicates.GetEventsWithGivenEventTypeIDsQuery(
                   moCurrentPatient.PatientProfile, moUIFilterSelector.GetCurrentFilterSettings(),
                   mbDateTimeService,
                   testTypeIDs.ToArray());
            cEvent[] measuredTestEvents = moEventService.GetEventsMatching(
                            moCurrentPatient.Id,
                            mbDateTimeService.DateTimeToLocalDate(dateFrom),
                            mbDateTimeService.DateTimeToLocalDate(dateTo),
                            statisticsDataSourcePredicate);

            cUserPreferences userPreferences = moExecutionContext.GetUserPreferences();
            // Statistics are computed from the test events, not the chart events, using the user's
            // preferred units, date and time formats and the patient's CGM mode.
            Statistics = moUIChartAndStatisticsDataService.GetStatisticsResultsFor(
                    measuredTestEvents,
                    dateFrom,
                    dateTo,
                    userPreferences.PreferredNutritionUnit,
                    userPreferences.PreferredBloodGlucoseUnit,
                    moUIFilterSelector.GetCurrentFilterSettings(),
                    moCurrentPatient.PatientProfile,
                    userPreferences.DateFormat,
                    userPreferences.PreferredTimeFormat,
                    moUIChartAndStatisticsDataService.GetStatisticTypesForDistributionView(),
                    moCurrentPatient.IsCGMModeActive(),
                    userPreferences);

            // EventList and SecondaryEventList each receive their own list copied from the same
            // array, so changing one list does not change the other.
            ChartData = new cMylifeChartData
            {
                DateFrom = dateFrom,
                DateTo = dateTo,
                EventList = measuredEvents.ToList(),
                FilterSettings = moUIFilterSelector.GetCurrentFilterSettings(),
                PatientProfile = moCurrentPatient.PatientProfile,
                PatientTherapy = moCurrentPatient.PatientTherapy,
                UserPreferences = moExecutionContext.GetUserPreferences(),
                Formatting = this.Formatting,
                DateTimeService = this.mbDateTimeService,
                IsCGMMode = moCurrentPatient.IsCGMModeActive(),
                SecondaryEventList = measuredEvents.ToList()
            };
            // Set last, after ChartData, so a binding reacting to it sees the new chart already in
            // place.
            IsCGMModeActive = moCurrentPatient.IsCGMModeActive();
        }
    }
}
