/*
 * Builds the chart data and statistics for a single-range day view of the active patient's events.
 * On display, the page reads the current date range and active patient from the UI services and
 * subscribes to filter, date, patient, sync and import events. Each of those events, the view load
 * and the display-values command runs LoadDataForCurrentSettings, which queries matching events
 * and replaces ChartData, Statistics and IsCGMModeActive as a set. Closing the page removes the
 * same six handlers. The shared state between handlers is the stored DateSelected and
 * CurrentPatientPresenter.
 */
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Command;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.Charts.Charts;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using System.Linq;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Client.Services.Reports;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Pages
{
    public class cStandardDayPage : cPageViewModelBase
    {
        #region private members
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
        /// Backing fields for the bound outputs. LoadDataForCurrentSettings overwrites them on
        /// every reload rather than updating them in place.
        /// </summary>
        private cMylifeChartData moChartData;
        private bool mbDisplayValues;
        private bool mbIsCGMModeActive;
        private cPatientPresenter moCurrentPatientPresenter;
        private cStatisticsResult moStatistics;
        #endregion

        public cStandardDayPage(IExecutionContext poExecutionContext,
                                      cLanguageService poLanguage,
                                      iFormatting poFormatting,
                                      iEventService pEventService,
                                      cDateTimeService pDateTimeService,
                                      iMessageService poMessageService,
                                      iUIPatientService poUiPatientService,
                                      iUIFilterSelectorService poFilterSelectorService,
                                      iUIDateSelectionService poDateSeletionService,
                                      iUIChartAndStatisticsDataService poUIChartDataAndStatisticsService,
                                      iUISynchService poUISynchService,
                                      iUIDeviceImportService poUIDeviceImportService)
            : base(poLanguage, poFormatting, poUiPatientService, poFilterSelectorService)
        {
            moUIFilterSelector = poFilterSelectorService;
            moMessageService = poMessageService;
            moEventService = pEventService;
            mbDateTimeService = pDateTimeService;
            moDateSelectionService = poDateSeletionService;
            moExecutionContext = poExecutionContext;
            moUIPatientService = poUiPatientService;
            moUIChartDataAndStatisticsService = poUIChartDataAndStatisticsService;
            moUISynchService = poUISynchService;
            moUIDeviceImportService = poUIDeviceImportService;
        }

        #region public properties
        /// <summary>
        /// Range that LoadDataForCurrentSettings reads. It raises no change notification and is set
        /// from the date service on display, on active-patient change and on date change.
        /// </summary>
        public SelectedDateServiceModel DateSelected { get; set; }

        public override string GetPageName()
        {
            return MylifeTranslationDesigner.GetString("AGPMenuItem");
        }

        public override eHelpMark HelpMark
        {
            get { return eHelpMark.StandardDayPage; }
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

        /// <summary>
        /// Only read when LoadDataForCurrentSettings builds cMylifeChartData, so a new value shows
        /// up on the next reload, such as the one DisplayValuesRelayCommand triggers.
        /// </summary>
        public bool DisplayValues
        {
            get { return mbDisplayValues; }
            set
            {
                mbDisplayValues = value;
            }
        }

        /// <summary>
        /// Each read returns a new command. Executing it reloads so that the current DisplayValues
        /// is copied into fresh chart data.
        /// </summary>
        public RelayCommand DisplayValuesRelayCommand
        {
            get { return new RelayCommand(DisplayValuesChanged); }
        }

        public bool IsCGMModeActive
        {
            get
            {
                return mbIsCGMModeActive;
            }
            set
            {
                mbIsCGMModeActive = value;
                RaisePropertyChanged(nameof(IsCGMModeActive));
            }
        }

        #endregion

        #region event handler
        private void DisplayValuesChanged()
        {
            LoadDataForCurrentSettings();
        }

        /// <summary>
        /// Takes a snapshot of the date range and patient before subscribing, so that handlers and
        /// the first load find DateSelected set. Each call adds the handlers again;
        /// BeforePageIsClosed must run in between, or every event would trigger more than one
        /// reload.
        /// </summary>
        public override void BeforePageIsDisplayed()
        {
            base.BeforePageIsDisplayed();

            DateSelected = moDateSelectionService.GetCurrentDateRange();
            CurrentPatientPresenter = moUIPatientService.GetActivePatient();

            moUIFilterSelector.CurrentFilterSettingsChanged       += MoFilterSelectorService_CurrentFilterSettingsChanged;
            moDateSelectionService.DateSelectionChanged           += MoDateSelectionService_DateSelectionChanged;
            moUIPatientService.ActivePatientChanged               += MoUIPatientService_ActivePatientChanged;
            moUIPatientService.PatientDataChanged                 += MoUIPatientService_PatientDataChanged;
            moUISynchService.PatientSyncCompleted                 += MoUISynchService_PatientSyncCompleted;
            moUIDeviceImportService.ImportCompleted               += MoUIDeviceImportService_ImportCompleted;
        }

        private void MoUIDeviceImportService_ImportCompleted()
        {
            LoadDataForCurrentSettings();
        }

        /// <summary>
        /// Re-reads the date range along with the patient so the reload uses the range the date
        /// service holds for the new patient.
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

        /// <summary>
        /// Reloads only on a Successful sync state; any other state leaves the displayed data as it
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
        /// Initial load once the view exists. It relies on BeforePageIsDisplayed having already set
        /// DateSelected and the patient.
        /// </summary>
        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();

            LoadDataForCurrentSettings();
        }

        /// <summary>
        /// Stores the range carried by the event instead of querying the service, then reloads.
        /// </summary>
        private void MoDateSelectionService_DateSelectionChanged(object sender, SelectedDateServiceModel e)
        {
            DateSelected = e;
            LoadDataForCurrentSettings();
        }

        /// <summary>
        /// Detaches exactly the six handlers attached in BeforePageIsDisplayed, so the page stops
        /// reloading once it is closed.
        /// </summary>
        public override void BeforePageIsClosed()
        {
            base.BeforePageIsClosed();

            moUIFilterSelector.CurrentFilterSettingsChanged -= MoFilterSelectorService_CurrentFilterSettingsChanged;
            moDateSelectionService.DateSelectionChanged -= MoDateSelectionService_DateSelectionChanged;
            moUIPatientService.ActivePatientChanged -= MoUIPatientService_ActivePatientChanged;
            moUIPatientService.PatientDataChanged -= MoUIPatientService_PatientDataChanged;
            moUISynchService.PatientSyncCompleted -= MoUISynchService_PatientSyncCompleted;
            moUIDeviceImportService.ImportCompleted -= MoUIDeviceImportService_ImportCompleted;
        }

        private void MoFilterSelectorService_CurrentFilterSettingsChanged(object poSender, cFilterSettings poNewFilterSettings)
        {
            LoadDataForCurrentSettings();
        }

        #endregion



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
        /// Single reload path. It builds an event query from the patient profile, current filter
        /// and the standard-day event types, then fetches that patient's events between the local
        /// dates of DateSelected. From those events it creates new ChartData and Statistics and
        /// updates IsCGMModeActive. DateSelected must be non-null whenever a real patient is
        /// active.
        /// </summary>
        private void LoadDataForCurrentSettings()
        {
            // A missing presenter or the service's null patient, matched by Id, clears all three
            // outputs, so the view shows nothing instead of stale data from an earlier patient.
            if (CurrentPatientPresenter == null || CurrentPatientPresenter.Patient.Id == moUIPatientService.NullPatient.Patient.Id)
            {
                ChartData = null;
                Statistics = null;
                IsCGMModeActive = false;
                return;
            }

            // A missing bound falls back to DateTime.MinValue instead of throwing. Both the query
            // and the chart receive that value.
            DateTime loDateFrom = DateSelected.DateFrom.GetValueOrDefault(DateTime.MinValue);
            DateTime loDateTo = DateSelected.DateTo.GetValueOrDefault(DateTime.MinValue);

            var eventQuery = cDataSourcePredicates.GetEventsWithGivenEventTypeIDsQuery(CurrentPatientPresenter.Patient.PatientProfile, moUIFilterSelector.GetCurrentFilterSettings(), mbDateTimeService, moUIChartDataAndStatisticsService.GetEventTypesForStandardDayView().ToArray());

            var eventList = moEventService.GetEventsMatching(CurrentPatientPresenter.Patient.Id, mbDateTimeService.DateTimeToLocalDate(loDateFrom), mbDateTimeService.DateTimeToLocalDate(loDateTo), eventQuery);

            // The chart gets its own list copy of the events, and ShowModalDay receives another
            // copy of the same sequence.
            ChartData = new cMylifeChartData()
            {
                DateFrom = loDateFrom,
                DateTo = loDateTo,
                EventList = eventList.ToList(),
                FilterSettings = moUIFilterSelector.GetCurrentFilterSettings(),
                PatientProfile = CurrentPatientPresenter.Patient.PatientProfile,
                PatientTherapy = CurrentPatientPresenter.Patient.PatientTherapy,
                UserPreferences = moExecutionContext.GetUserPreferences(),
                Formatting = Formatting,
                DateTimeService = mbDateTimeService, 
                DisplayValues = DisplayValues, 
               IsCGMMode = CurrentPatientPresenter.IsCGMModeActive(),
               ShowModalDay = ShowModalDay(eventList.ToList())
            };
            
          
            // Statistics use the same events and range as the chart, with units, date and time
            // formats taken from the user preferences. The patient profile here comes from
            // GetActivePatient() rather than CurrentPatientPresenter.
            cUserPreferences loUserPreferences = moExecutionContext.GetUserPreferences();
           Statistics = moUIChartDataAndStatisticsService.GetStatisticsResultsFor(eventList, loDateFrom, loDateTo, loUserPreferences.PreferredNutritionUnit, loUserPreferences.PreferredBloodGlucoseUnit, moUIFilterSelector.GetCurrentFilterSettings(), moUIPatientService.GetActivePatient().Patient.PatientProfile, loUserPreferences.DateFormat, loUserPreferences.PreferredTimeFormat, moUIChartDataAndStatisticsService.GetStatisticTypesForStandardDayView(), CurrentPatientPresenter.IsCGMModeActive(), loUserPreferences);


          // Set last, after ChartData and Statistics, from the same presenter call that fed
          // IsCGMMode in the chart data.
          IsCGMModeActive = CurrentPatientPresenter.IsCGMModeActive();
        }

        public cStatisticsResult Statistics
        {
            get
            {
                return moStatistics;
            }
            set
            {
                moStatistics = value;
                RaisePropertyChanged(nameof(Statistics));
            }
        }

        /// <summary>
        /// Decides whether the chart shows the modal day. It returns false in CGM mode. Otherwise
        /// it returns true unless the list holds at least 30 Basal or Bolus events. Example: 100
        /// events with 12 Basal and 10 Bolus count 22, giving true; 40 Bolus events reach 30 at the
        /// 30th and give false.
        /// </summary>
        private bool ShowModalDay(List<cEvent> poEventList)
        {
            if (this.CurrentPatientPresenter.Patient.IsCGMModeActive())
            {
                return false;
            }

            // With fewer than 30 events in total, 30 Basal/Bolus events are impossible, so the
            // loop is skipped.
            if (poEventList.ToList().Count < 30)
            {
                return true;
            }

            int lCount = 0;
            foreach (cEvent evt in poEventList)
            {
                if (evt.EventTypeId == (int)eEventType.Basal || evt.EventTypeId == (int)eEventType.Bolus)
                {
                    lCount++;
                }

                // Stops as soon as the count reaches 30, since further events cannot change the
                // result.
                if (lCount >= 30)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
