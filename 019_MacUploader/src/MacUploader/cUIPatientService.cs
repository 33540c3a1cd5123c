using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.EntitiesWS;

namespace MacUploader
{
    /// <summary>
    /// The account's patients as the sheets show them: fetched from the sync service with the
    /// saved login, plus the patient the user picked.
    /// </summary>
    public class cUIPatientService
    {
        private static cUIPatientService moInstance;

        private List<cPatientNamesDTO> moPatients = new List<cPatientNamesDTO>();

        private cUIPatientService()
        {
        }

        public static cUIPatientService Instance
        {
            get
            {
                if (moInstance == null)
                {
                    moInstance = new cUIPatientService();
                }
                return moInstance;
            }
        }

        public cPatientNamesDTO SelectedPatient { get; set; }

        public int SelectedPatientPosition { get; set; }

        #region Patient list

        /// <summary>
        /// Logs in with the saved account and reloads its patients; false when the login fails.
        /// The first patient is selected, as the patient popup shows it first.
        /// </summary>
        public async Task<bool> UpdatePatientList()
        {
            var loResult = await cSyncServices.Instance.GetPatientListFromWs(
                cSettings.Instance.GetSettings(cSettings.eSettingsKey.Login),
                cSettings.Instance.GetSettings(cSettings.eSettingsKey.Password));

            moPatients = loResult.Item2;
            SelectedPatientPosition = 0;
            SelectedPatient = moPatients.FirstOrDefault();
            return loResult.Item1;
        }

        public List<cPatientNamesDTO> GetPatientList()
        {
            return moPatients;
        }

        public string[] GetPatientNames()
        {
            return moPatients.Select(loPatient => loPatient.FirstName + " " + loPatient.LastName).ToArray();
        }

        public cPatientNamesDTO GetPatientForIndex(int piIndex)
        {
            return moPatients[piIndex];
        }

        public int GetIndexOfPatientDTO(cPatientNamesDTO poPatient)
        {
            return moPatients.IndexOf(poPatient);
        }

        /// <summary>
        /// The patient who owns the device: a pump (type 1) by its exact serial number, a Unio
        /// meter (type 3) also when its serial number starts with the stored one. Null when no
        /// patient of the account owns it.
        /// </summary>
        public cPatientNamesDTO GetPatientForDevice(int piDeviceTypeId, string ptSerialNumber, bool pbActiveOnly)
        {
            return moPatients.LastOrDefault(loPatient => (loPatient.Devices ?? new cDeviceDTO[0]).Any(loDevice =>
                loDevice.DeviceTypeId == piDeviceTypeId
                && (!pbActiveOnly || loDevice.Active)
                && (loDevice.SerialNumber == ptSerialNumber
                    || (piDeviceTypeId == 3 && ptSerialNumber.StartsWith(loDevice.SerialNumber)))));
        }

        #endregion
    }
}
