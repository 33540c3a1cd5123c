using System;
using System.Collections.Generic;
using Valrolin.mylife.Client.Services.Reports;
using NodaTime;

using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Core.Common;


namespace Valrolin.mylife.Client.Services
{
    /// <summary>
    /// Services for Reports and Statistics
    /// </summary>
    public interface iUIChartAndStatisticsDataService
    {
        #region Chart and Statistics & UI Json spcific methods
        /// <summary>
        /// Get Event List for trend Reports , meal Reports Network calls
        /// </summary>
        /// <param name="pdtDateFrom"></param>
        /// <param name="pdtDateTo"></param>
        List<int> GetEventTypesForOverallView(DateTime pdtDateFrom, DateTime pdtDateTo);

        /// <summary>
        /// Get Event List for Dashboard page Network calls
        /// </summary>
        List<int> GetEventTypesForDashboardPage();

        /// <summary>
        /// Get Event List for distribution page Network calls
        /// </summary>
        List<int> GetEventTypesForDistributionView();
        /// <summary>
        /// Get Event List for standard day page Network calls
        /// </summary>
        List<int> GetEventTypesForStandardDayView();
        /// <summary>
        /// Get Event List for trend Reports
        /// </summary>
        List<int> GetEventTypesForTrendReport();
        /// <summary>
        /// Get Event List for insulinReport page
        /// </summary>
        List<int> GetEventTypesForInsulinReportPage();
        /// <summary>
        /// Get Statistics Tpes for Insulin report Network calls
        /// </summary>
        List<eStatisticsValue> GetStatisticTypesForInsulinReport();
        /// <summary>
        /// Get  Statistics types for trend reports , meal reports Network calls
        /// </summary>
        List<eStatisticsValue> GetStatisticTypesForOverallView();
        /// <summary>
        /// Get  Statistics types for distibution reports Network calls
        /// </summary>
        List<eStatisticsValue> GetStatisticTypesForDistributionView();
        /// <summary>
        /// Get  Statistics types for standard day reports Network calls
        /// </summary>
        List<eStatisticsValue> GetStatisticTypesForStandardDayView();
        /// <summary>
        /// Get  Statistics types for dashboard  Network calls
        /// </summary>
        List<eStatisticsValue> GetStatisticTypesForDashboardView();
        /// <summary>
        /// Calculates Results for given Events with given Filter Settings
        /// </summary>
        /// <param name="paEvents">List of logged events</param>
        /// <param name="pdtFrom"></param>
        /// <param name="pdtTo"></param>
        /// <param name="peNutritionUnit"></param>
        /// <param name="peBloodGlucoseUnit"></param>
        /// <param name="poFilterSettings"></param>
        /// <param name="ptDateFormat">date format string in display format i.e.
        /// "dd.MM.yy", "EEEE, dd.MM.yyyy"</param>
        /// <param name="peTimeFormat"></param>
        /// <param name="pcolStatisticsToCalculate"></param>
        /// <param name="poPatientProfile"></param>
        /// <param name="pbIsCGMMode"></param>
        /// <param name="poUserPreferences"></param>
        cStatisticsResult GetStatisticsResultsFor(
            cEvent[] paEvents, LocalDate pdtFrom, LocalDate pdtTo, eNutritionUnit peNutritionUnit, eBloodGlucoseUnit peBloodGlucoseUnit,
            cFilterSettings poFilterSettings, cPatientProfile poPatientProfile, string ptDateFormat, Core.Common.Time.eTimeFormat peTimeFormat, List<eStatisticsValue> pcolStatisticsToCalculate, bool pbIsCGMMode, cUserPreferences poUserPreferences);


        /// <summary>
        /// calculator for overall bolus/ basal values
        /// </summary>
        /// <param name="paEvents"></param>
        /// <param name="pdtFrom"></param>
        /// <param name="pdtTo"></param>
        /// <param name="peNutritionUnit"></param>
        /// <param name="peBloodGlucoseUnit"></param>
        /// <param name="poFilterSettings"></param>
        /// <param name="poPatientProfile"></param>
        /// <param name="ptDateFormat"></param>
        /// <param name="peTimeFormat"></param>
        /// <param name="pcolStatisticsToCalculate"></param>
        /// <param name="pbIsCGMMode"></param>
        /// <param name="poUserPrefernces"></param>
        /// <returns></returns>
        cStatisticsResult GetStatisticsResultsFor(
            cEvent[] paEvents, DateTime pdtFrom, DateTime pdtTo, eNutritionUnit peNutritionUnit, eBloodGlucoseUnit peBloodGlucoseUnit,
            cFilterSettings poFilterSettings, cPatientProfile poPatientProfile, string ptDateFormat, Core.Common.Time.eTimeFormat peTimeFormat, List<eStatisticsValue> pcolStatisticsToCalculate,bool pbIsCGMMode, cUserPreferences poUserPrefernces);
        /// <summary>
        /// The collection of events gets sorted in a dictionary of events for logbook view
        /// </summary>
        /// <param name="poStart"></param>
        /// <param name="poEnd"></param>
        /// <param name="pcolEvents"></param>
        /// <param name="pePreferredBloodGlucoseUnit"></param>
        /// <returns></returns>
        Dictionary<LocalDate, cDayEventSortModel> GetLogbookViewData(LocalDate poStart, LocalDate poEnd, List<cEvent> pcolEvents, eBloodGlucoseUnit pePreferredBloodGlucoseUnit);

        /// <summary>
        /// The collection of events gets sorted in a dictionary of events for logbook view
        /// </summary>
        /// <param name="poStart"></param>
        /// <param name="poEnd"></param>
        /// <param name="pcolEvents"></param>
        /// <param name="pePreferredBloodGlucoseUnit"></param>
        /// <returns></returns>
        Dictionary<LocalDate, cDayEventSortModel> GetLogbookViewData(DateTime poStart, DateTime poEnd, List<cEvent> pcolEvents, eBloodGlucoseUnit pePreferredBloodGlucoseUnit);

        #endregion
    }
}
