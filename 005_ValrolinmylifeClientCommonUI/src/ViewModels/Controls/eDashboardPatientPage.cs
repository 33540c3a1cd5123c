namespace Valrolin.mylife.Client.CommonUI.ViewModels.Controls
{
    /// <summary>
    /// Two dashboard patient pages: charts and trends.
    /// </summary>
    public enum eDashboardPatientPage
    {
        PatientCharts,
        PatientTrends
    }
}
