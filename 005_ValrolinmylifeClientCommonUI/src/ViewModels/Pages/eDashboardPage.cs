namespace Valrolin.mylife.Client.CommonUI.ViewModels.Pages
{
    /// <summary>
    /// Dashboard states with and without a selected patient.
    /// </summary>
    public enum eDashboardPage
    {
        PatientSelected,
        NoPatientSelected

    }
}
