/*
 * Provides the chart data for a patient's dashboard. UpdateData packs into a new cMylifeChartData
 * the date range, events, filter settings, formatting, user preferences, the patient's profile and
 * therapy, and the CGM mode. Assigning it through ChartData notifies the view. The statistics
 * inside it come from GetStatistics, which fetches its own events from the event service and
 * passes them to the chart and statistics service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.Charts;
using Valrolin.mylife.Client.Charts.Charts;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Client.Report.Code;
using Valrolin.mylife.Client.Report.SuccessReport;
using Valrolin.mylife.Client.Services.Reports;
using Valrolin.mylife.Data.Entities;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Controls
{
    public class cDashboardPatientCharts : cViewModelBase
    {
        #region attributes

        private cMylifeChartData moChartData;
        private iUIPatientService moPatientService;

        #endregion

        #region properties

        /// <summary>
        /// Read only; the constructor sets it once.
        /// </summary>
        public iUIPatientService PatientService
        {
            get
            {
                return moPatientService;
            }
        }
        #endregion

        #region cTor

        public cDashboardPatientCharts(cLanguageService poLanguageService, iUIPatientService poPatientService) : base(poLanguageService)
        {
            moPatientService = poPatientService;
        }



        #endregion

        #region properties

        public cMylifeChartData ChartData
        {
            get
            {
                return moChartData;
            }
            set
            {
                moChartData = value;
                RaisePropertyChanged("ChartData");
            }
        }

        #endregion

        /// <summary>
        /// Both ends of poSelectedDateRange must be set, because reading Value on a null date
        /// throws InvalidOperationException. Each call replaces the whole chart data object instead
        /// of changing the old one.
        /// </summary>
        internal void UpdateData(cFilterSettings poFilterSettings, List<cEvent> pcolEventList, SelectedDateServiceModel poSelectedDateRange, cPatientPresenter poPatientPresenter, iFormatting poFormatting, cDateTimeService poDateTimeService, cUserPreferences poUserPreferences, iUIDateSelectionService poUIDateSelectionService, iUIFilterSelectorService poUIFilterSelectorService, iUIChartAndStatisticsDataService poUIChartAndStatisticsDataService, iEventService poEventService)
        {
            this.ChartData = new cMylifeChartData
            {
                DateFrom = poSelectedDateRange.DateFrom.Value,
                DateTimeService = poDateTimeService,
                DateTo = poSelectedDateRange.DateTo.Value,
                EventList = pcolEventList,
                FilterSettings = poFilterSettings,
                Formatting = poFormatting,
                PatientProfile = poPatientPresenter.Patient.PatientProfile,
                PatientTherapy = poPatientPresenter.Patient.PatientTherapy,
                UserPreferences = poUserPreferences,
                IsCGMMode = poPatientPresenter.IsCGMModeActive(),
                StatisticsResult = GetStatistics(poPatientPresenter, poUserPreferences, poUIDateSelectionService, poUIFilterSelectorService, poDateTimeService, poUIChartAndStatisticsDataService, poEventService)
            };
        }

        private cStatisticsResult GetStatistics
        (
            cPatientPresenter poPatientPresenter,
            cUserPreferences poUserPreferences,
            iUIDateSelectionService poUIDateSelectionService,
            iUIFilterSelectorService poUIFilterSelectorService,
            cDateTimeService poDateTimeService,
            iUIChartAndStatisticsDataService poUIChartAndStatisticsDataService,
            iEventService poEventService
        )
        {
            // For the null patient no events are fetched, and an empty result in the preferred
            // glucose unit is returned.
            if (poPatientPresenter.Patient.Id == moPatientService.NullPatient.Patient.Id)
            {
                return new cStatisticsResult(poUserPreferences.PreferredBloodGlucoseUnit);
            }
            
            // The range comes from the date selection service at call time, not from the range
            // passed to UpdateData, so the two can differ if the caller passes another one.
            SelectedDateServiceModel loSelectionDate = poUIDateSelectionService.GetCurrentDateRange();
            // A missing end becomes DateTime.MinValue before it is turned into a local date for
            // the query.
            DateTime ltDateFrom = loSelectionDate.DateFrom ?? DateTime.MinValue;
            DateTime ltDateTo = loSelectionDate.DateTo ?? DateTime.MinValue;

            cStatisticsResult loStatistics = new cStatisticsResult(poUserPreferences.PreferredBloodGlucoseUnit);
            // Events are fetched for this patient within the range and filtered by a predicate
            // built from the profile, the current filter settings and the event types of the
            // standard day view.
            cEvent[] laEventArray = poEventService.GetEventsMatching(poPatientPresenter.Patient.Id, poDateTimeService.DateTimeToLocalDate(ltDateFrom), poDateTimeService.DateTimeToLocalDate(ltDateTo), cDataSourcePredicates.GetEventsWithGivenEventTypeIDsQuery(poPatientPresenter.Patient.PatientProfile, poUIFilterSelectorService.GetCurrentFilterSettings(), poDateTimeService, poUIChartAndStatisticsDataService.GetEventTypesForStandardDayView().ToArray()));
            
            // The statistic types are those chosen for the dashboard view. The filter settings are
            // read again from the filter service rather than reused from the query.
            return poUIChartAndStatisticsDataService.GetStatisticsResultsFor(laEventArray, ltDateFrom, ltDateTo, poUserPreferences.PreferredNutritionUnit, poUserPreferences.PreferredBloodGlucoseUnit, poUIFilterSelectorService.GetCurrentFilterSettings(), poPatientPresenter.Patient.PatientProfile, poUserPreferences.DateFormat, poUserPreferences.PreferredTimeFormat, poUIChartAndStatisticsDataService.GetStatisticTypesForDashboardView(), poPatientPresenter.IsCGMModeActive(), poUserPreferences);
        }
    }
}
