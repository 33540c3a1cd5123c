namespace Valrolin.mylife.Client.CommonUI.ViewModels.Pages
{
    /// <summary>
    /// Patient settings sub-views, from the patient list to the editing screens.
    /// </summary>
    public enum ePatientSettingsViews { PatientList, Overall, AddPatient,
        EditPatientData, EditPatientTherapy, EditBloodGlucoseSettings  }
}
