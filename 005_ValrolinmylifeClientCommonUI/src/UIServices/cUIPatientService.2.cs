using System;
using System.Collections.Generic;
using Valrolin.mylife.Client.CommonUI.ViewModels.EntityPresenters;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.BoluscalcSettings;

namespace Valrolin.mylife.Client.CommonUI.UIServices
{
    /// <summary>
    /// Raised with the presenter of the newly active patient.
    /// </summary>
    public delegate void ActivePatientChangedDelegate(cPatientPresenter poChangedPatient);
    /// <summary>
    /// Raised when permission to switch the active patient toggles.
    /// </summary>
    public delegate void PatientChangeAvailableChangedDelegate(bool pbCanChangeActivePatient);
    public delegate void PatientDataChangedDelegate();

    public interface iUIPatientService
    {
        /// <summary>
        /// Placeholder presenter used when no patient is active, so callers avoid null checks.
        /// </summary>
        cPatientPresenter NullPatient { get; }

        cPatientPresenter GetActivePatient();
        List<cPatientPresenter> GetAllPatients();
        void DeletePatient(cPatient poPatient);
        void AddPatient(cPatientPresenter poAddedPatient);
        void AddPatient(cPatient poAddedPatient);
        /// <summary>
        /// Returns false when the switch is not done, such as while patient change is unavailable.
        /// </summary>
        bool ChangePatient(cPatientPresenter poPatient);

        event PatientDataChangedDelegate PatientDataChanged;
        event ActivePatientChangedDelegate ActivePatientChanged;
        event PatientChangeAvailableChangedDelegate PatientChangeAvailableChanged;

        /// <summary>
        /// Returns the stored therapy, which callers should use instead of the argument.
        /// </summary>
        cPatientTherapy UpdatePatientTherapy(cPatientTherapy poPatientTherapy);
        void UpdatePatient(cPatient poPatient);
        void SelectPatientByID(Guid poPatientID);
        cPatientPresenter[] FindPatientsBy(string ptSearchTerm);
        cPatientPresenter GetPatientByID(Guid poPatientId);
        cPatientProfile UpdateProfile(cPatientProfile poProfile);
        /// <summary>
        /// Returns at most piAmountOfPatients of the most recently chosen patients.
        /// </summary>
        List<cPatientPresenter> GetLastXSelectedPatients(uint piAmountOfPatients);
        List<cPatientPresenter> LoadAllPatientsFromStorage();
        void ReLoadCurrentPatientFromStorage();
        /// <summary>
        /// Returns false when no local patient has that online ID.
        /// </summary>
        bool SelectPatientByOnlineID(Guid poOnlinePatientId);
        cBoluscalcSettings GetCurrentBolusCalcSettings(Guid poPatientId);
        /// <summary>
        /// Pages lock switching with false and must set true again to unlock it.
        /// </summary>
        void SetPatientChangeAvailability(bool pbIsPatientChangeAvailable);
        bool IsPatientChangeAvailable();
        /// <summary>
        /// Switch path used by the import service, kept apart from ChangePatient.
        /// </summary>
        void ChangePatientFromImportService(cPatientPresenter poPatient);
    }
}
