/*
 * Gathers what a set of PDF report pages needs: the statistic value types and the event type ids.
 * Each method asks the chart-and-statistics service page by page and appends each answer to one
 * list. The lists are not de-duplicated, so pages that share types, or a page given twice, add
 * repeated entries. Pages that match no branch add nothing. The AGP page borrows the standard-day
 * statistics and the trend-report event types.
 */
using Valrolin.mylife.Client.PDFReport.Model;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Services.Reports;
using System;
using System.Collections.Generic;

namespace Valrolin.mylife.Client.PDFReport.Helper
{
    /// <summary>
    /// Helper class to get the required eventsId's an StatisticsValues
    /// </summary>
    public class cReportEventTypesAndStatisticsGatherer
    {
        /// <summary>
        /// Because of params, pages can be passed one by one. An empty array returns an empty list.
        /// TrendReport matches no branch here, so it adds no statistic types. AGPView shares the
        /// standard-day branch.
        /// </summary>
        public List<eStatisticsValue> GetStatisticValuesFor(
            iUIChartAndStatisticsDataService poUIChartAndStatisticsDataService, params ePDFReportPage[] parrPages)
        {
            if (parrPages == null)
            {
                throw new ArgumentNullException(nameof(parrPages));
            }

            var colRes = new List<eStatisticsValue>();
            foreach (var page in parrPages)
            {
                if (ePDFReportPage.DistributionView == page)
                {
                    colRes.AddRange(poUIChartAndStatisticsDataService.GetStatisticTypesForDistributionView());
                }
                else if (ePDFReportPage.InsulinReport == page)
                {
                    colRes.AddRange(poUIChartAndStatisticsDataService.GetStatisticTypesForInsulinReport());
                }
                else if (ePDFReportPage.OverallView == page)
                {
                    colRes.AddRange(poUIChartAndStatisticsDataService.GetStatisticTypesForOverallView());
                }
                else if (ePDFReportPage.StandardDayView == page || page == ePDFReportPage.AGPView)
                {
                    colRes.AddRange(poUIChartAndStatisticsDataService.GetStatisticTypesForStandardDayView());
                }
            }
            return colRes;
        }

        /// <summary>
        /// Works like GetStatisticValuesFor but takes a list and covers TrendReport. An empty list
        /// gives an empty result.
        /// </summary>
        public List<int> GetEventTypeIdsExceptLogbookFor(
            iUIChartAndStatisticsDataService poUIChartAndStatisticsDataService, DateTime pdtFrom, DateTime pdtTo, List<ePDFReportPage> pcolPages)
        {
            if (pcolPages == null)
            {
                throw new ArgumentNullException(nameof(pcolPages));
            }

            var colRes = new List<int>();
            foreach (var page in pcolPages)
            {
                if (ePDFReportPage.DistributionView == page)
                {
                    colRes.AddRange(poUIChartAndStatisticsDataService.GetEventTypesForDistributionView());
                }
                else if (ePDFReportPage.InsulinReport == page)
                {
                    colRes.AddRange(poUIChartAndStatisticsDataService.GetEventTypesForInsulinReportPage());
                }
                else if (ePDFReportPage.OverallView == page)
                {
                    // Only the overall view depends on the report period, so the date range is
                    // passed through only here.
                    colRes.AddRange(poUIChartAndStatisticsDataService.GetEventTypesForOverallView(pdtFrom, pdtTo));
                }
                else if (ePDFReportPage.StandardDayView == page)
                {
                    colRes.AddRange(poUIChartAndStatisticsDataService.GetEventTypesForStandardDayView());
                }
                else if (ePDFReportPage.TrendReport == page)
                {
                    colRes.AddRange(poUIChartAndStatisticsDataService.GetEventTypesForTrendReport());
                }
                else if (ePDFReportPage.AGPView == page)
                {
                    // This will be removed as soon as AGPView gets its events and data in another way. For now we need to get the data for the TrendReport.
                    colRes.AddRange(poUIChartAndStatisticsDataService.GetEventTypesForTrendReport());
                }
            }
            return colRes;
        }
    }
}
