using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.Data.DataSource;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.EntitiesWS;
using Valrolin.mylife.Data.EventHandler;

namespace Valrolin.mylife.Data.Desktop.DataSource
{
    #region class cPatientListSynchronizer

    /// <summary>
    /// Brings the local patient list in step with the pairings of the online account: patients
    /// shared online are downloaded, patients whose pairing was removed are deleted locally, and
    /// patients deleted locally are reported to the server.
    /// </summary>
    public class cPatientListSynchronizer
    {
        #region private

        private string mtPatientDirectory;
        private cWebserviceProxy moWebServiceProxy;
        private IPatientDataSource moPatientDataSource;
        private IEventDataSource moEventDataSource;
        private IDeviceDataSource moDeviceDataSource;
        private IUserDataSource moUserDataSource;
        private cAsyncExceptionHandler moAsyncExceptionHandler;

        #endregion

        public cPatientListSynchronizer(string ptPatientDirectory, cWebserviceProxy poWebServiceProxy, IPatientDataSource poPatientDataSource, IEventDataSource poEventDataSource, IDeviceDataSource poDeviceDataSource, IUserDataSource poUserDataSource, cAsyncExceptionHandler poAsyncExceptionHandler = null)
        {
            mtPatientDirectory = ptPatientDirectory;
            moWebServiceProxy = poWebServiceProxy;
            moPatientDataSource = poPatientDataSource;
            moEventDataSource = poEventDataSource;
            moDeviceDataSource = poDeviceDataSource;
            moUserDataSource = poUserDataSource;
            moAsyncExceptionHandler = poAsyncExceptionHandler;
        }

        /// <summary>
        /// Sends the local pairings (and the patients deleted locally) and returns the rights the
        /// server holds for them; poLocalPairings maps online ids to local patient ids.
        /// </summary>
        private List<cPatientRightsDTO> GetPatientRights(string ptAuthToken, Guid[] paPatientsToDelete, out Dictionary<Guid, Guid> poLocalPairings)
        {
            poLocalPairings = moPatientDataSource.GetPatients(loPatient => loPatient.OnlineId != Guid.Empty).ToDictionary(loPatient => loPatient.OnlineId, loPatient => loPatient.Id);

            string ltReceivedData = moWebServiceProxy.GetSyncService().SyncPatientList(paPatientsToDelete, poLocalPairings.Keys.ToArray(), ptAuthToken);

            return string.IsNullOrEmpty(ltReceivedData) ? new List<cPatientRightsDTO>() : ltReceivedData.JsonDeserialize<List<cPatientRightsDTO>>();
        }

        public bool SyncPatientList(string ptAuthToken, Guid poUserId, CancellationToken poCancellationToken, Action<Guid> poOnPatientAdded, Action<Guid> poOnPatientDeleted, Action poOnPatientDataSharingFinished, out string ptErrorText)
        {
            ptErrorText = null;

            cUserPreferencesDTO loPreferences = moUserDataSource.GetUserPreferences();
            Guid[] laPatientsToDelete = loPreferences.PatientsToDeleteOnline?.ToArray();

            List<cPatientRightsDTO> loRights = GetPatientRights(ptAuthToken, laPatientsToDelete, out var loLocalPairings);

            // The server has taken the deletions, so they are not sent again.
            if (laPatientsToDelete != null && laPatientsToDelete.Any())
            {
                loPreferences.PatientsToDeleteOnline = null;
                moUserDataSource.SaveUserPreferences(loPreferences);
            }

            foreach (cPatientRightsDTO loRight in loRights)
            {
                if (poCancellationToken.IsCancellationRequested)
                {
                    return false;
                }

                Guid loLocalPatientId;
                bool lbIsLocal = loLocalPairings.TryGetValue(loRight.PatientId, out loLocalPatientId);

                if (loRight.Deleted)
                {
                    if (lbIsLocal)
                    {
                        moPatientDataSource.DeletePatientById(loLocalPatientId);
                        poOnPatientDeleted?.Invoke(loLocalPatientId);
                    }
                }
                else if (!lbIsLocal)
                {
                    // A new patient is not the one the caches hold, so it is written past them.
                    cPatientDTO loPatient = new cPatientDataSynchronizer(mtPatientDirectory, moWebServiceProxy, moPatientDataSource, moEventDataSource, moDeviceDataSource, moAsyncExceptionHandler, false)
                        .SynchronizePatientData(loRight.PatientId, ptAuthToken, true, null);

                    aLogger.LogInfo(this, "Patient added from online patient list: " + loRight.PatientId);
                    poOnPatientAdded?.Invoke(loPatient.Id);
                }
            }

            poOnPatientDataSharingFinished?.Invoke();
            return true;
        }

        /// <summary>
        /// Fetches the rights of the online account and hands them to the file operations, without
        /// changing local patients.
        /// </summary>
        public bool getOnlinePatientListInformation(string ptAuthToken, Guid poUserId)
        {
            List<cPatientRightsDTO> loRights = GetPatientRights(ptAuthToken, null, out var loLocalPairings);

            cFileOperations.moInstance?.setOnlinePatientList(loRights);
            return true;
        }
    }

    #endregion
}
