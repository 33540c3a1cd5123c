/*
 * Identifies each kind of page or section a report can contain, from overview and logbook to pump
 * settings.
 */
namespace Valrolin.mylife.Client.PDFReport.Model
{
    public enum ePDFReportPage
    {
        OverallView,
        LogbookPage,
        StandardDayView,
        AGPView,
        DistributionView,
        InsulinReport,
        InsulinDayByDayReport,
        TrendReport,
        PumpSettings,
        DailySummary
    }
}
