/*
 * Serves patient records by converting between client entities and transport objects with the
 * factories, while the patient data source does the storing. Updates and additions return entities
 * rebuilt from what the data source gives back, not the objects passed in. Deleting a patient that
 * has an online id first adds that id to the user preferences' PatientsToDeleteOnline list, then
 * deletes the local record. Adding a patient fills in the default profile, the default tracked
 * events, an empty therapy and no devices before storing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.BoluscalcSettings;
using Valrolin.mylife.Client.Services.EntityFactories;
using Valrolin.mylife.Data.DataSource;
using Valrolin.mylife.Data.Entities;

namespace Valrolin.mylife.Client.Services
{
    public class cPatientService : IPatientService
    {
        private readonly IExecutionContext moExecutionContext;
        private readonly IPatientDataSource moPatientDataSource;
        private readonly cPatientFactory moPatientFactory;
        private readonly cPatientProfileFactory moProfileFactory;
        private readonly cPatientTherapyFactory moTherapyFactory;
        private readonly cBoluscalcSettingsFactory moBolusCalcSettingsfactory;

        public cPatientService(IExecutionContext poExecutionContext, iDataSources poDataSources, cPatientFactory poPatientFactory, cPatientProfileFactory poProfileFactory, 
                               cPatientTherapyFactory poTherapyFactory, cBoluscalcSettingsFactory poBolusCalcSettingsfactory)
        {
            this.moExecutionContext = poExecutionContext;
            this.moPatientDataSource = poDataSources.GetPatientDataSource();
            this.moPatientFactory = poPatientFactory;
            this.moProfileFactory = poProfileFactory;
            this.moTherapyFactory = poTherapyFactory;
            this.moBolusCalcSettingsfactory = poBolusCalcSettingsfactory;
        }

        public cPatient[] GetPatients()
        {
            cPatientDTO[] poPatientsdatatransport = this.moPatientDataSource.GetPatients();

            // Each transport object is converted one by one, so an empty result gives an empty
            // array.
            return Array.ConvertAll(poPatientsdatatransport, item => this.moPatientFactory.FromDataTransport(item));
        }

        public Guid[] GetPatientIds()
        {
            return moPatientDataSource.GetPatientIds().ToArray();
        }

        public cPatient GetPatientById(Guid poPatientId)
        {
            cPatientDTO loPatientDTO = this.moPatientDataSource.GetPatientById(poPatientId, true);
            return this.moPatientFactory.FromDataTransport(loPatientDTO);
        }

        public cBoluscalcSettings GetBoluscalcSettings(Guid poPatientId)
        {
            return this.moBolusCalcSettingsfactory.FromDataTransport(this.moPatientDataSource.GetBoluscalcSettings(poPatientId));
        }

        /// <summary>
        /// Loads all patients and filters them in memory, so each search reads the whole list from
        /// the data source.
        /// </summary>
        public cPatient[] FindPatientsBy(string ptSearchTerm)
        {
            cPatient[] poPatientsdatatransport = this.GetPatients();
            return poPatientsdatatransport.Where(loPatient => loPatient.CanBeMatchedBy(ptSearchTerm)).ToArray();
        }

        public cPatient UpdatePatient(cPatient poPatient)
        {
            cPatientDTO loPatientTransport = moPatientFactory.ToDataTransport(poPatient);
            // The returned entity is built from the data source's answer, so any values set during
            // saving appear there.
            cPatientDTO loUpdatedPatientDTO = moPatientDataSource.UpdatePatient(loPatientTransport, true);
            return moPatientFactory.FromDataTransport(loUpdatedPatientDTO);
        }

        public void DeletePatient(cPatient poPatient)
        {
            // Guid.Empty marks a patient with no online id, and nothing is queued for such a
            // patient.
            if (poPatient.OnlineId != Guid.Empty)
            {                
                cUserPreferences loUserPreferences = this.moExecutionContext.GetUserPreferences();

                List<Guid> loPatientsToDeleteOnline = loUserPreferences.PatientsToDeleteOnline;
                // The list is created on first use and stored back into the preferences before the
                // id is added.
                if (loPatientsToDeleteOnline == null)
                {
                    loPatientsToDeleteOnline = new List<Guid>();
                    loUserPreferences.PatientsToDeleteOnline = loPatientsToDeleteOnline;
                }
                // There is no duplicate check, so deleting the same online patient twice queues
                // its id twice.
                loPatientsToDeleteOnline.Add(poPatient.OnlineId);
                // The preferences are saved before the local record is deleted.
                this.moExecutionContext.UpdateUserPreferencesTo(loUserPreferences, false);
            }
            this.moPatientDataSource.DeletePatientById(poPatient.Id, true);
        }

        public cPatientTherapy UpdateTherapy(cPatientTherapy poTherapy)
        {
            cPatientTherapyDTO loTherapyTransport = this.moTherapyFactory.ToDataTransport(poTherapy);
            cPatientTherapyDTO loUpdatedTherapy = moPatientDataSource.UpdateTherapy(loTherapyTransport);
            return moTherapyFactory.FromDataTransport(loUpdatedTherapy);
        }

        public cPatientProfile UpdateProfile(cPatientProfile poProfile)
        {
            cPatientProfileDTO loProfileTransport = moProfileFactory.ToDataTransport(poProfile);
            cPatientProfileDTO loUpdatedProfile = moPatientDataSource.UpdateProfile(loProfileTransport);
            return moProfileFactory.FromDataTransport(loUpdatedProfile);
        }

        public cPatient AddPatient(cPatient poPatient)
        {
            cPatientProfile loPatientProfile = this.moExecutionContext.GetUserPreferences().DefaultPatientProfile;
            loPatientProfile.PatientId = poPatient.Id;
            poPatient.PatientProfile = loPatientProfile;
            // Tracked event types always start from the manufacturer defaults, replacing whatever
            // the default profile held.
            loPatientProfile.ListOfTrackedEventTypeIDs = cManufacturerDefaults.GetDefaultTrackedManufacturerEvents();

            cPatientTherapy loPatientTherapy = cPatientTherapy.EmptyTherapy;
            loPatientTherapy.PatientId = poPatient.Id;
            poPatient.PatientTherapy = loPatientTherapy;

            // A new patient starts with an empty device list.
            poPatient.Devices = new List<cDevice>();

            moPatientDataSource.AddPatient(moPatientFactory.ToDataTransport(poPatient), true);

            // Reads the patient back after storing it, so the result reflects the stored record.
            cPatientDTO loPatientDTO = moPatientDataSource.GetPatientById(poPatient.Id, true);

            return this.moPatientFactory.FromDataTransport(loPatientDTO); 
        }
    }
}
