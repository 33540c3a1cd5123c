namespace Valrolin.mylife.Client.CommonUI.Messages
{
    /// <summary>
    /// Sub-view identifiers, each prefixed by its area, with None as the zero value.
    /// </summary>
    public enum SubViews
    {
        None,
        Settings_DashboardSwitch,
        Patient_PatientList,
        Patient_AddPatient,
        Patient_AddDevice,
        Logbook_Chronological
    }
}
