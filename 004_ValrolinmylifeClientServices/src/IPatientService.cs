using System;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.BoluscalcSettings;

namespace Valrolin.mylife.Client.Services
{
    /// <summary>
    /// Service for persisting and retrieving generic type collection of cPatient.
    /// </summary>
    public interface IPatientService
    {
        /// <summary>
        /// Get all cPatient.
        /// </summary>
        cPatient[] GetPatients();

        /// <summary>
        /// Returns ids only, without loading full patient entities.
        /// </summary>
        Guid[] GetPatientIds();

        cPatient GetPatientById(Guid poPatientId);

        cBoluscalcSettings GetBoluscalcSettings(Guid poPatientId);

        /// <summary>
        /// Returns matches for pSearchTerm as an array.
        /// </summary>
        cPatient[] FindPatientsBy(string pSearchTerm);

        /// <summary>
        /// The returned instance is the one to keep using, not the argument passed in.
        /// </summary>
        cPatient AddPatient(cPatient pPatient);

        /// <summary>
        /// Returns the updated instance, as AddPatient does.
        /// </summary>
        cPatient UpdatePatient(cPatient pPatient);

        void DeletePatient(cPatient poPatient);

        /// <summary>
        /// Therapy and profile are updated separately from the patient record.
        /// </summary>
        cPatientTherapy UpdateTherapy(cPatientTherapy patientTherapy);

        cPatientProfile UpdateProfile(cPatientProfile pPatientProfile);
    }
}
