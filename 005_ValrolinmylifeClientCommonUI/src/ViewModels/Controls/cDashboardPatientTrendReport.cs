/*
 * Computes the diabetes indicators shown as a trend report on the dashboard for the active
 * patient. UpdateTrendData picks the indicator calculators by the patient's CGM mode and hands
 * them to a new cSuccessReportService. It then builds calculation options from the current and
 * previous event lists, the length of the range in days and the preferred glucose unit. The
 * resulting indicators are copied into DiabetesIndicators.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
using Valrolin.mylife.Client.CommonUI.ViewModels.Reports;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Report.Code;
using Valrolin.mylife.Client.Report.SuccessReport;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Controls
{
    public class cDashboardPatientTrendReport : cViewModelBase
    {
        #region attributes

        private cDashboardSuccessReport moDashboardSuccessReport;
        private cSuccessReportService mSuccessReportService;
        private iUIPatientService moUIPatientService;
        private iUIDateSelectionService moDateService;
        private cFilterSettings moFilterSettings;
        private iEventService moEventService;
        private cDateTimeService moDateTimeService;
        private IExecutionContext moExecutionContext;

        #endregion

        #region cTor
        /// <summary>
        /// Leaves the services null, so UpdateTrendData needs the full constructor.
        /// </summary>
        public cDashboardPatientTrendReport() { }

        public cDashboardPatientTrendReport(cLanguageService poLanguageService,
            iUIPatientService poiUIPatientService,
            iEventService poEventService,
            iUIDateSelectionService poUIDateSelectionService,
            cDateTimeService poDateTimeService,
            cDashboardSuccessReport poDashboardSuccessReport,
            IExecutionContext poExecutionContext) : base(poLanguageService)
        {
            moDashboardSuccessReport = poDashboardSuccessReport;
            moUIPatientService = poiUIPatientService;
            moEventService = poEventService;
            moDateService = poUIDateSelectionService;
            moDateTimeService = poDateTimeService;
            moExecutionContext = poExecutionContext;
        }

        #endregion

        #region properties

        /// <summary>
        /// Replaced with a new collection on each update; the view learns of it through the
        /// explicit notification at the end of UpdateTrendData.
        /// </summary>
        public ObservableCollection<sDiabetesIndicator> DiabetesIndicators { get; private set; }

        #endregion

        #region private methods

        public void UpdateTrendData(SelectedDateServiceModel poSelectedDateRange, List<List<cEventBg>> pcolEvents)
        {
            cPatient loActivePatient = moUIPatientService.GetActivePatient().Patient;

            DiabetesIndicators = new ObservableCollection<sDiabetesIndicator>();

            // Without CGM, cBgTrackingFrequency and cAvgHypos are created and cTimeInTargetRange
            // is null; with CGM it is the other way round. cStandardDeviation and cAvgBGReadings
            // are created in both modes, and the service receives null for the calculators not
            // used.
            cBgTrackingFrequency loAvgBgTestingPerDayReportIndicatorService = loActivePatient.IsCGMModeActive() ? null : new cBgTrackingFrequency();
            cAvgHypos lcAvgHyposPerDayReportIndicatorService = loActivePatient.IsCGMModeActive() ? null : new cAvgHypos();
            cTimeInTargetRange lcTimeInTargetRangePerDayReportIndicatorService = loActivePatient.IsCGMModeActive() ? new cTimeInTargetRange() : null;
            cStandardDeviation lcStandardDeviationPerDayReportIndicatorService = new cStandardDeviation();
            cAvgBGReadings lcAvgBGReadingsPerDayReportIndicatorService = new cAvgBGReadings();

            mSuccessReportService = new cSuccessReportService(loAvgBgTestingPerDayReportIndicatorService, lcAvgHyposPerDayReportIndicatorService, lcTimeInTargetRangePerDayReportIndicatorService, lcStandardDeviationPerDayReportIndicatorService, lcAvgBGReadingsPerDayReportIndicatorService);

            // For the null patient the method ends with an empty DiabetesIndicators and computes
            // no indicators.
            if (loActivePatient == cPatient.Null)
            {
                return;
            }

            DiabetesIndicators = new ObservableCollection<sDiabetesIndicator>();

            // A missing date falls back to now; only the days count, both ends included, for
            // example 1 to 8 March gives 7 days plus 1, which is 8 days, also when the range ends
            // at 23:59:59.
            TimeSpan loTimeDiff = (poSelectedDateRange.DateTo ?? DateTime.Now).Date.AddDays(1) - (poSelectedDateRange.DateFrom ?? DateTime.Now).Date;
            // pcolEvents must hold at least two lists: index 0 is read as the current events and
            // index 1 as the previous events.
            List<cEventBg> laEvents = pcolEvents[0];
            List<cEventBg> laPreviousEvents = pcolEvents[1];
            // The preferred glucose unit comes from the user preferences of the execution context,
            // not from a parameter.
            sReportCalculationOptions localCalculationOptions = new sReportCalculationOptions(loActivePatient, laEvents, laPreviousEvents, loTimeDiff, moExecutionContext.GetUserPreferences().PreferredBloodGlucoseUnit);
            List<sDiabetesIndicator> locSuccesReport = mSuccessReportService.GetReportIndicators(localCalculationOptions);

            foreach (sDiabetesIndicator loItem in locSuccesReport)
            {
                DiabetesIndicators.Add(loItem);
            }

            RaisePropertyChanged("DiabetesIndicators");
        }

        #endregion
    }
}
