/*
 * Drives the insulin report page: loads the insulin report event types for the active patient and
 * date range and builds both chart data and statistics from that one result set. The page offers
 * two charts, Summary and DayByDay, selected through SelectedChart. The two converters below link
 * that choice to toggle controls and visibility by comparing against the string parameters
 * SUMMARY_CONVERTER_PARAMETER and DAYBYDAY_CONVERTER_PARAMETER. Lifecycle follows display/close
 * pairs: handlers added in BeforePageIsDisplayed are removed in BeforePageIsClosed, which also
 * resets the date range, stored filter and chart choice.
 */
using System.Collections.Generic;
using System.Linq;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Services.Reports;
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using Valrolin.mylife.Client.Charts.Charts;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Data.Entities;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Pages
{
    /// <summary>
    /// Every trigger (view load, filter, date, patient, sync, import) ends in ApplyCurrentFilter,
    /// which replaces ChartData and Statistics.
    /// </summary>
    public class cInsulinReportPage : cPageViewModelBase
    {        
        /// <summary>
        /// Each value pairs with one converter parameter string: Summary with "summary", DayByDay
        /// with "daybyday".
        /// </summary>
        public enum InsulinReportCharts
        {
            Summary = 0,
            DayByDay = 1
        }       

        #region PrivateMembers
        private IExecutionContext moExecutionContext;
        private readonly cDateTimeService moDateTimeService;
        private readonly iEventService moEventService;
        private iUIFilterSelectorService moUIFilterSelector;
        private iMessageService moMessageService;
        private cPatient moCurrentPatient;
        private iUIDateSelectionService moDateSelectionService;
        private iUIPatientService moUIPatientService;
        private iUIChartAndStatisticsDataService moUIChartDataAndStatisticsService;        
        private readonly iUIDeviceImportService moUIDeviceImportService;
        private readonly iUISynchService moUISyncService;
        
        private cMylifeChartData moChartData;
        private cStatisticsResult moStatistics;
        private InsulinReportCharts meInsulinReportCharts;        
        /// <summary>
        /// Updated on filter change and cleared on close; ApplyCurrentFilter reads the settings
        /// from the filter service rather than from this field.
        /// </summary>
        private cFilterSettings moCurrentFilterSettings;
        #endregion PrivateMembers

        #region CTOR
        public cInsulinReportPage(
            IExecutionContext poExecutionContext,
            cLanguageService poLanguage,
            iFormatting poFormatting,
            iEventService pEventService,
            cDateTimeService pDateTimeService,
            iMessageService poMessageService,
            iUIPatientService poUiPatientService,
            iUIFilterSelectorService poFilterSelectorService,
            iUIDateSelectionService poDateSelectionService,
            iUIChartAndStatisticsDataService poUIChartDataAndStatisticsService,
            iUIDeviceImportService poUIDeviceImportService,
            iUISynchService poUISyncService)
            : base(poLanguage, poFormatting, poUiPatientService, poFilterSelectorService)
        {
            moExecutionContext = poExecutionContext;
            moUIFilterSelector = poFilterSelectorService;
            moEventService = pEventService;
            moDateTimeService = pDateTimeService;
            moUISyncService = poUISyncService;
            moMessageService = poMessageService;
            moDateSelectionService = poDateSelectionService;
            moUIPatientService = poUiPatientService;
            moUIChartDataAndStatisticsService = poUIChartDataAndStatisticsService;
            moUIDeviceImportService = poUIDeviceImportService;

            // Summary is the default chart, restored again in BeforePageIsClosed so a reopened
            // page starts on it.
            SelectedChart = InsulinReportCharts.Summary;
        }
        #endregion CTOR

        #region properties
        /// <summary>
        /// Set on display and on date or patient change; null after close until the page is
        /// displayed again.
        /// </summary>
        public SelectedDateServiceModel DateSelected { get; set; }

        public cMylifeChartData ChartData { get { return moChartData; } set { moChartData = value; RaisePropertyChanged(() => ChartData); } }

        public cStatisticsResult Statistics { get { return moStatistics; } set { Set(() => Statistics, ref moStatistics, value); } }
        #endregion

        public override string GetPageName()
        {
            return MylifeTranslationDesigner.GetString("InsulinReport");
        }

        /// <summary>
        /// These strings must match the XAML ConverterParameter exactly, since the converters
        /// compare them with Equals, which is case sensitive for strings.
        /// </summary>
        public static string SUMMARY_CONVERTER_PARAMETER = "summary";
        public static string DAYBYDAY_CONVERTER_PARAMETER = "daybyday";

        #region overrides      
        public override eHelpMark HelpMark
        {
            get { return eHelpMark.InsulinReportPage; }
        }

        /// <summary>
        /// Bound two-way through cInsulinReportPageChartSelectionConverter and read by the
        /// visibility converter to show one chart at a time.
        /// </summary>
        public InsulinReportCharts SelectedChart { get { return meInsulinReportCharts; } set { meInsulinReportCharts = value; RaisePropertyChanged(() => SelectedChart); } }

        /// <summary>
        /// DateSelected and moCurrentPatient must be assigned here before OnViewLoaded calls
        /// ApplyCurrentFilter, which dereferences both.
        /// </summary>
        public override void BeforePageIsDisplayed()
        {
            base.BeforePageIsDisplayed();
            moUIFilterSelector.CurrentFilterSettingsChanged += MoFilterSelectorService_CurrentFilterSettingsChanged;
            moCurrentFilterSettings = moUIFilterSelector.GetCurrentFilterSettings();

            DateSelected = moDateSelectionService.GetCurrentDateRange();
            moDateSelectionService.DateSelectionChanged += MoDateSelectionService_DateSelectionChanged;

            moCurrentPatient = moUIPatientService.GetActivePatient().Patient;
            moUIPatientService.PatientDataChanged += MoUIPatientService_PatientDataChanged;
            moUIPatientService.ActivePatientChanged += MoUIPatientService_ActivePatientChanged;
            moUIDeviceImportService.ImportCompleted += MoUIDeviceImportService_ImportCompleted;
            moUISyncService.PatientSyncCompleted += MoUISyncService_PatientSyncCompleted;
        }

        /// <summary>
        /// Only a successful sync reloads; failed or other states keep the current data.
        /// </summary>
        private void MoUISyncService_PatientSyncCompleted(eCloudSyncState peCloudSyncState)
        {
            if (peCloudSyncState == eCloudSyncState.Successful)
            {
                ApplyCurrentFilter();
            }
        }

        private void MoUIDeviceImportService_ImportCompleted()
        {
            ApplyCurrentFilter();
        }

        /// <summary>
        /// Handlers are removed before the state is cleared, so no handler can run against the null
        /// DateSelected set below.
        /// </summary>
        public override void BeforePageIsClosed()
        {
            base.BeforePageIsClosed();

            moUIFilterSelector.CurrentFilterSettingsChanged -= MoFilterSelectorService_CurrentFilterSettingsChanged;
            moDateSelectionService.DateSelectionChanged -= MoDateSelectionService_DateSelectionChanged;
            moUIPatientService.ActivePatientChanged -= MoUIPatientService_ActivePatientChanged;
            moUIPatientService.PatientDataChanged -= MoUIPatientService_PatientDataChanged;
            moUIDeviceImportService.ImportCompleted -= MoUIDeviceImportService_ImportCompleted;
            moUISyncService.PatientSyncCompleted -= MoUISyncService_PatientSyncCompleted;
            DateSelected = null;
            moCurrentFilterSettings = null;
            SelectedChart = InsulinReportCharts.Summary;
        }

        /// <summary>
        /// The date range is re-read before reloading because a patient change may bring a
        /// different current range.
        /// </summary>
        private void MoUIPatientService_ActivePatientChanged(ViewModels.EntityPresenters.cPatientPresenter poChangedPatient)
        {
            DateSelected = moDateSelectionService.GetCurrentDateRange();
            moCurrentPatient = poChangedPatient.Patient;
            ApplyCurrentFilter();
        }

        private void MoUIPatientService_PatientDataChanged()
        {
            ApplyCurrentFilter();
        }

        private void MoDateSelectionService_DateSelectionChanged(object sender, SelectedDateServiceModel e)
        {
            DateSelected = e;
            ApplyCurrentFilter();
        }

        /// <summary>
        /// Stores the new settings, though the reload itself re-reads the settings from the filter
        /// service.
        /// </summary>
        private void MoFilterSelectorService_CurrentFilterSettingsChanged(
            object poSender,
            cFilterSettings poNewFilterSettings)
        {            
            moCurrentFilterSettings = poNewFilterSettings;            
            ApplyCurrentFilter();
        }

        protected override void OnViewLoaded()
        {
            ApplyCurrentFilter();
        }

        /// <summary>
        /// One event query feeds both the chart and the statistics, so both always cover the same
        /// events and range.
        /// </summary>
        private void ApplyCurrentFilter()
        {
            // Null patient mode clears only ChartData and returns before any query; Statistics
            // keeps its last value.
            if (moCurrentPatient.Id == moUIPatientService.NullPatient.Patient.Id)
            {            
                ChartData = null;
                return;
            }

            // A null bound falls back to DateTime.MinValue via GetValueOrDefault, then to a local
            // date below.
            DateTime dateFrom = DateSelected.DateFrom.GetValueOrDefault();
            DateTime dateTo = DateSelected.DateTo.GetValueOrDefault();            

            // The event type IDs come from the chart service, so which events the report covers is
            // decided there, not on this page.
            var eventTypes = moUIChartDataAndStatisticsService.GetEventTypesForInsulinReportPage();
            var dataSourcePredicate =
                cDataSourcePredicates.GetEventsWithGivenEventTypeIDsQuery(
                    moCurrentPatient.PatientProfile, FilterSelectorService.GetCurrentFilterSettings(),
                    moDateTimeService,
                    eventTypes.ToArray());
            cEvent[] measuredEvents = moEventService.GetEventsMatching(
                moCurrentPatient.Id,
                moDateTimeService.DateTimeToLocalDate(dateFrom),
                moDateTimeService.DateTimeToLocalDate(dateTo),
                dataSourcePredicate);

            

            // Built before Statistics, and unlike the distribution page it sets no
            // SecondaryEventList.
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
                DateTimeService = moDateTimeService,
                IsCGMMode = moCurrentPatient.IsCGMModeActive()
            };

            cUserPreferences userPreferences = moExecutionContext.GetUserPreferences();
            // Statistics use the statistic types for the standard day view, the user's preferred
            // units and formats, and the patient profile fetched from the patient service.
            Statistics = moUIChartDataAndStatisticsService.GetStatisticsResultsFor(
                measuredEvents,
                dateFrom,
                dateTo,
                userPreferences.PreferredNutritionUnit,
                userPreferences.PreferredBloodGlucoseUnit,
                moUIFilterSelector.GetCurrentFilterSettings(),
                moUIPatientService.GetActivePatient().Patient.PatientProfile,
                userPreferences.DateFormat,
                userPreferences.PreferredTimeFormat,
                moUIChartDataAndStatisticsService.GetStatisticTypesForStandardDayView(),
                moCurrentPatient.IsCGMModeActive(),
                userPreferences);
        }
        #endregion overrides
    }

    /// <summary>
    /// Maps SelectedChart to a toggle's checked state and back; each toggle passes its own
    /// parameter, so exactly one toggle reads true for Summary or DayByDay.
    /// </summary>
    public class cInsulinReportPageChartSelectionConverter : IValueConverter
    {
        /// <summary>
        /// Returns true only when the selected chart matches the parameter, e.g. DayByDay with
        /// "daybyday" gives true and DayByDay with "summary" gives false.
        /// </summary>
        public object Convert(object peSelectedChart, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            // Unboxing requires the value to be an InsulinReportCharts; any other type throws
            // here.
            var eChart = (cInsulinReportPage.InsulinReportCharts)peSelectedChart;

            if (eChart == cInsulinReportPage.InsulinReportCharts.DayByDay)
            {
                if (poParameter.Equals(cInsulinReportPage.DAYBYDAY_CONVERTER_PARAMETER))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (eChart == cInsulinReportPage.InsulinReportCharts.Summary)
            {
                if (poParameter.Equals(cInsulinReportPage.SUMMARY_CONVERTER_PARAMETER))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }

            // Reached only for an enum value that is neither Summary nor DayByDay, such as one
            // cast from the number 2.
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Checking a toggle yields the chart named by its parameter; unchecking yields no value,
        /// so the source keeps its current chart.
        /// </summary>
        public object ConvertBack(object pbToggleSwitchChecked, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            // A null value casts to an empty bool?, which takes the UnsetValue path below.
            bool? bChecked = (bool?)pbToggleSwitchChecked;

            if (bChecked.HasValue && bChecked.Value)
            {
                if (poParameter.Equals(cInsulinReportPage.DAYBYDAY_CONVERTER_PARAMETER))
                {
                    return cInsulinReportPage.InsulinReportCharts.DayByDay;
                }
                if (poParameter.Equals(cInsulinReportPage.SUMMARY_CONVERTER_PARAMETER))
                {
                    return cInsulinReportPage.InsulinReportCharts.Summary;
                }
                // A checked toggle whose parameter names neither chart leaves SelectedChart
                // unchanged.
                return DependencyProperty.UnsetValue;
            }
            else
            {
                return DependencyProperty.UnsetValue;
            }
        }
    }
    
    /// <summary>
    /// One-way converter that shows the chart panel whose parameter matches the selected chart and
    /// collapses the others.
    /// </summary>
    public class cInsulinReportPageSelectedChartToVisibilityConverter : IValueConverter
    {
        public object Convert(object peSelectedChart, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            var eChart = (cInsulinReportPage.InsulinReportCharts)peSelectedChart;

            if (eChart == cInsulinReportPage.InsulinReportCharts.Summary)
            {
                if (poParameter.Equals(cInsulinReportPage.SUMMARY_CONVERTER_PARAMETER))
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
            else if (eChart == cInsulinReportPage.InsulinReportCharts.DayByDay)
            {
                if (poParameter.Equals(cInsulinReportPage.DAYBYDAY_CONVERTER_PARAMETER))
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }

            // Any unknown enum value collapses the panel rather than showing it.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// Always throws NotSupportedException, so this converter must only be used in one-way
        /// bindings.
        /// </summary>
        public object ConvertBack(object poValue, Type poTargetType, object poParameter, CultureInfo poCulture)
        {
            throw new NotSupportedException();
        }
    }
}
