/*
 * Help positions in the user manual, one per page, with None for no position.
 */
namespace Valrolin.mylife.Client.CommonUI.Code
{
    public enum eHelpMark
    {
        None,
        DashboardPage,
        OverallViewPage,
        LogBookPage,
        StandardDayPage,
        DistributionPage,
        InsulinReportPage,
        TrendReportPage,
        PumpSettingsPage,
        PatientPage,
        AboutSoftwarePage,
        SearchResultsPage,
        SettingsPage
    }
}
