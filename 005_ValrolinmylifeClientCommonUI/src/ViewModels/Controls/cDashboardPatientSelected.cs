/*
 * View model for the selected patient's dashboard page, switching between a charts child view and
 * a trend-report child view. When the view loads, InitializeView subscribes to date, patient,
 * filter and sync notifications, and each of these calls UpdateData. UpdateData reloads events of
 * types 1, 2 and 27 for the active patient and redraws the current page through SetView. Events
 * are held as a pair: the selected date range first, then an equally long period just before it.
 * Both child view models are created lazily and dropped in Cleanup, which also removes every
 * subscription. A converter maps the selected page to a bool for toggle bindings and back.
 */
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
using Valrolin.mylife.Client.CommonUI.ViewModels.Reports;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Data.Entities;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Controls
{
    public class cDashboardPatientSelected : cViewModelBase
    {
        private iFormatting moFormatting;
        private readonly cDashboardSuccessReport moDashboardSuccessReport;
        private iUIPatientService moUIPatientService;
        private iEventService moEventService;
        private iUIDateSelectionService moUIDateSelectionService;
        private cDateTimeService moDateTimeService;
        private IExecutionContext moExecutionContext;
        private iUIFilterSelectorService moUIFilterSelectionService;
        private iUIChartAndStatisticsDataService moUIChartDataAndStatisticsService;
        private iUISynchService moUISynchService;
        private cDashboardPatientTrendReport moTrendReportViewModel;
        private cDashboardPatientCharts moChartsViewModel;
        private RelayCommand moGoToTrendsViewCommand;
        /// <summary>
        /// Always two lists when set: index 0 holds the selected range's events and index 1 the
        /// preceding period's, read with First() and Last() in SetView.
        /// </summary>
        private List<List<cEvent>> mcolAllBGEventsForPatientAndDateRange;
        private RelayCommand moGoToChartViewCommand;
        /// <summary>
        /// Exposed through SelectedView; UpdateData re-renders whichever page this holds.
        /// </summary>
        private eDashboardPatientPage meSelectedView;
        private cViewModelBase moCurrentView;

        public cDashboardPatientSelected(cLanguageService poLanguageService, iFormatting poFormatting, iUIPatientService poiUIPatientService, iEventService poEventService, iUIDateSelectionService poUIDateSelectionService, cDateTimeService poDateTimeService, cDashboardSuccessReport poDashboardSuccessReport, IExecutionContext poExecutionContext, iUIFilterSelectorService poFilterSelectionService, iUIChartAndStatisticsDataService poUIChartAndStatisticsDataService, iUISynchService poUISynchService)
            : base(poLanguageService)
        {
            gk = poLanguageService;
            moUIPatientService = poiUIPatientService;
            moEventService = poEventService;
            moUIDateSelectionService = poUIDateSelectionService;
            moDashboardSuccessReport = poDashboardSuccessReport;
            moDateTimeService = poDateTimeService;
            moExecutionContext = poExecutionContext;
            moUIFilterSelectionService = poFilterSelectionService;
            moFormatting = poFormatting;
            moUIChartDataAndStatisticsService = poUIChartAndStatisticsDataService;
            moUISynchService = poUISynchService;
        }

        protected override void OnViewLoaded()
        {
            base.OnViewLoaded();
            InitializeView();
        }

        /// <summary>
        /// Refetches both event lists before calling SetView, so the page shown always reflects the
        /// current patient, dates and filters.
        /// </summary>
        public void UpdateData()
        {
            mcolAllBGEventsForPatientAndDateRange = GetEvents(moUIPatientService.GetActivePatient().Patient);
            SetView(SelectedView);
        }

        /// <summary>
        /// Each handler is removed before it is added, so repeated view loads leave exactly one
        /// subscription per event instead of stacking duplicate reloads.
        /// </summary>
        public void InitializeView()
        {
            moUIDateSelectionService.DateSelectionChanged -= MoUIDateSelectionService_DateSelectionChanged;
            moUIDateSelectionService.DateSelectionChanged += MoUIDateSelectionService_DateSelectionChanged;
            moUIPatientService.ActivePatientChanged -= MoUIPatientService_ActivePatientChanged;
            moUIPatientService.ActivePatientChanged += MoUIPatientService_ActivePatientChanged;
            moUIPatientService.PatientDataChanged -= MoUIPatientService_PatientDataChanged;
            moUIPatientService.PatientDataChanged += MoUIPatientService_PatientDataChanged;
            moUIFilterSelectionService.CurrentFilterSettingsChanged -= MoUIFilterSelectionService_CurrentFilterSettingsChanged;
            moUIFilterSelectionService.CurrentFilterSettingsChanged += MoUIFilterSelectionService_CurrentFilterSettingsChanged;
            moUISynchService.PatientSyncCompleted -= MoUISynchService_PatientSyncCompleted;
            moUISynchService.PatientSyncCompleted += MoUISynchService_PatientSyncCompleted;


        }

        private void MoUIFilterSelectionService_CurrentFilterSettingsChanged(object sender, cFilterSettings e)
        {
            UpdateData();
        }

        private void MoUIPatientService_PatientDataChanged()
        {
            UpdateData();
        }

        private void MoUIPatientService_ActivePatientChanged(EntityPresenters.cPatientPresenter poChangedPatient)
        {
            UpdateData();
        }

        private void MoUIDateSelectionService_DateSelectionChanged(object sender, SelectedDateServiceModel e)
        {
            UpdateData();
        }

        /// <summary>
        /// Reloads only after a successful sync; any other sync state leaves the shown data
        /// unchanged.
        /// </summary>
        private void MoUISynchService_PatientSyncCompleted(eCloudSyncState peCloudSyncState)
        {
            if (peCloudSyncState == eCloudSyncState.Successful)
            {
                UpdateData();
            }
        }

        /// <summary>
        /// Unsubscribes from every event InitializeView hooked, so the services no longer call this
        /// instance. The child view models are nulled so SetView builds new ones if the page is
        /// used again.
        /// </summary>
        public override void Cleanup()
        {
            moUIDateSelectionService.DateSelectionChanged -= MoUIDateSelectionService_DateSelectionChanged;
            moUIPatientService.ActivePatientChanged -= MoUIPatientService_ActivePatientChanged;
            moUIPatientService.PatientDataChanged -= MoUIPatientService_PatientDataChanged;
            moUIFilterSelectionService.CurrentFilterSettingsChanged -= MoUIFilterSelectionService_CurrentFilterSettingsChanged;
            moUISynchService.PatientSyncCompleted -= MoUISynchService_PatientSyncCompleted;
            moChartsViewModel = null;
            moTrendReportViewModel = null;
            base.Cleanup();
        }

        public ICommand GoToTrendsViewCommand
        {
            get
            {
                if (moGoToTrendsViewCommand == null)
                {
                    moGoToTrendsViewCommand = new RelayCommand(GoToTrendsView);
                }

                return moGoToTrendsViewCommand;
            }
        }

        private void GoToTrendsView()
        {
            SetView(eDashboardPatientPage.PatientTrends);
        }

        /// <summary>
        /// The charts view model is refreshed on every call, even when the trends page is chosen,
        /// and it receives only the current-range list.
        /// </summary>
        private void SetView(eDashboardPatientPage peView)
        {
            if (moChartsViewModel == null)
            {
                moChartsViewModel = new cDashboardPatientCharts(gk, moUIPatientService);
            }

            // Guards the case where SetView runs before UpdateData has loaded anything, for
            // example from a command. Two empty lists keep First() and Last() valid.
            if (mcolAllBGEventsForPatientAndDateRange == null)
            {
                mcolAllBGEventsForPatientAndDateRange = new List<List<cEvent>> { new List<cEvent>(), new List<cEvent>() };
            }

            moChartsViewModel.UpdateData(
                moUIFilterSelectionService.GetCurrentFilterSettings(),
                mcolAllBGEventsForPatientAndDateRange.First(),
                moUIDateSelectionService.GetCurrentDateRange(),
                moUIPatientService.GetActivePatient(),
                moFormatting, moDateTimeService,
                moExecutionContext.GetUserPreferences(),
                moUIDateSelectionService,
                moUIFilterSelectionService,
                moUIChartDataAndStatisticsService,
                moEventService);

            if (peView == eDashboardPatientPage.PatientCharts)
            {
                CurrentView = moChartsViewModel;
            }
            else
            {
                // Created on first use of the trends page and reused afterwards until Cleanup.
                if (moTrendReportViewModel == null)
                {
                    moTrendReportViewModel = new cDashboardPatientTrendReport(gk, moUIPatientService, moEventService, moUIDateSelectionService, moDateTimeService, moDashboardSuccessReport, moExecutionContext);
                }

                // Trends get both periods in the same order as the stored pair, current range
                // first and previous period second, converted to cEventBg.
                moTrendReportViewModel.UpdateTrendData(moUIDateSelectionService.GetCurrentDateRange(),
                    new List<List<cEventBg>>
                    {
                    GetEventsAsEventBg(mcolAllBGEventsForPatientAndDateRange.First()),
                    GetEventsAsEventBg(mcolAllBGEventsForPatientAndDateRange.Last())
                    });

                CurrentView = moTrendReportViewModel;
            }

            // Set last so bindings on SelectedView see the new page only after CurrentView has
            // been replaced.
            SelectedView = peView;
        }

        public ICommand GoToChartViewCommand
        {
            get
            {
                if (moGoToChartViewCommand == null)
                {
                    moGoToChartViewCommand = new RelayCommand(GoToChartsView);
                }

                return moGoToChartViewCommand;
            }
        }

        private void GoToChartsView()
        {
            SetView(eDashboardPatientPage.PatientCharts);
        }

        public eDashboardPatientPage SelectedView
        {
            get
            {
                return meSelectedView;
            }
            set
            {
                meSelectedView = value;
                RaisePropertyChanged("SelectedView");
            }
        }

        public cViewModelBase CurrentView
        {
            get
            {
                return moCurrentView;
            }
            set
            {
                moCurrentView = value;
                RaisePropertyChanged("CurrentView");
            }
        }

        /// <summary>
        /// Returns a two-element list: events in the selected date range, then events in the period
        /// of equal length that ends the day before the range starts.
        /// </summary>
        private List<List<cEvent>> GetEvents(cPatient poPatient)
        {
            // With no patient or an empty id, no query runs, and the same two-list shape is
            // returned so callers can still use First() and Last().
            if (poPatient == null || poPatient.Id == Guid.Empty)
            {
                return new List<List<cEvent>> { new List<cEvent>(), new List<cEvent>() };
            }

            // Only events of these type ids, further narrowed by the patient profile and the
            // current filter settings, are matched by the predicate.
            var lstEventTypeIds = new int[] { 1, 2, 27 };
            var oEventPredicate = cDataSourcePredicates.GetEventsWithGivenEventTypeIDsQuery(
                 poPatient.PatientProfile,
                 moUIFilterSelectionService.GetCurrentFilterSettings(),
                 moDateTimeService,
                 lstEventTypeIds);

            // A missing From or To date falls back to today, and only the date part is kept, so a
            // range with neither bound becomes today through today.
            DateTime? dtSelected = moUIDateSelectionService.GetCurrentDateRange().DateFrom;
            NodaTime.LocalDate oDateFrom = NodaTime.LocalDateTime.FromDateTime(dtSelected.HasValue ? dtSelected.Value : DateTime.Now).Date;
            dtSelected = moUIDateSelectionService.GetCurrentDateRange().DateTo;
            NodaTime.LocalDate oDateTo = NodaTime.LocalDateTime.FromDateTime(dtSelected.HasValue ? dtSelected.Value : DateTime.Now).Date;

            // Selects the patient on the event service before either GetEventsMatching call.
            moEventService.SetPatient(poPatient.Id);

            var lstBGEvents = moEventService.GetEventsMatching(poPatient.Id, oDateFrom, oDateTo, oEventPredicate);

            // The previous period has the same length as the selected one. For example, with a
            // range from the 10th to the 16th, Period.Between gives 6 days, plus 1 gives 7, so the
            // query covers the 3rd to the 9th.
            var lstBGEventsPrevious = moEventService.GetEventsMatching(poPatient.Id,
               oDateFrom.Minus(NodaTime.Period.Between(oDateFrom, oDateTo) + NodaTime.Period.FromDays(1)),
               oDateFrom.Minus(NodaTime.Period.FromDays(1)),
               oEventPredicate);

            List<cEvent> lstEventsInRange;
            // Copies the results into a concrete List; an empty result becomes a new empty list.
            if (!lstBGEvents.Any())
            {
                lstEventsInRange = new List<cEvent>();
            }
            else
            {
                lstEventsInRange = lstBGEvents.ToList();
            }

            List<cEvent> lstPaEventsInRange;
            if (!lstBGEventsPrevious.Any())
            {
                lstPaEventsInRange = new List<cEvent>();
            }
            else
            {
                lstPaEventsInRange = lstBGEventsPrevious.ToList();
            }



            return new List<List<cEvent>> { lstEventsInRange, lstPaEventsInRange };
        }


        /// <summary>
        /// Casts each event with as, so an item that is not a cEventBg becomes a null entry rather
        /// than throwing. Count and order stay the same as the input, and null or empty input
        /// returns an empty list.
        /// </summary>
        private List<cEventBg> GetEventsAsEventBg(List<cEvent> paEvents)
        {
            var lstBGEvents = new List<cEventBg>();

            if (paEvents == null || !paEvents.Any())
            {
                return lstBGEvents;
            }

            foreach (var item in paEvents)
            {
                lstBGEvents.Add(item as cEventBg);
            }

            return lstBGEvents;
        }

    }

    /// <summary>
    /// Used for toggle bindings: it returns a bool telling whether the page named by the binding
    /// parameter is the selected page.
    /// </summary>
    public class DashboardPatientSelectedViewToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter is compared as text against the enum member names, so it may be given
            // as a plain string such as PatientCharts.
            var sParameter = parameter.ToString();

            if ((eDashboardPatientPage)value == eDashboardPatientPage.PatientCharts)
            {
                if (sParameter.Equals(eDashboardPatientPage.PatientCharts.ToString()))
                {
                    return true;
                }
                return false;
            }
            else
            {
                if (sParameter.Equals(eDashboardPatientPage.PatientTrends.ToString()))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// The parameter is cast straight to eDashboardPatientPage here, unlike in Convert, so it
        /// must be an enum value and not a string.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var lbIsChecked = (bool)value;
            var sParameter = (eDashboardPatientPage)parameter;

            // Checked selects the page named by the parameter. For example, checking the
            // PatientCharts toggle yields PatientCharts.
            if (lbIsChecked)
            {
                if (sParameter == eDashboardPatientPage.PatientCharts)
                {
                    return eDashboardPatientPage.PatientCharts;
                }
                return eDashboardPatientPage.PatientTrends;
            }

            // Unchecked selects the other page. For example, unchecking the PatientCharts toggle
            // yields PatientTrends.
            if (sParameter == eDashboardPatientPage.PatientCharts)
            {
                return eDashboardPatientPage.PatientTrends;
            }
            return eDashboardPatientPage.PatientCharts;
        }
    }
}
