/*
 * Declares the contract for a remote service: fetching distributors, device types and language
 * packs, authenticating a user, synchronizing patient lists and patient data, inviting patients,
 * sending support files and reading CGM readings. Members returning Task are awaited by callers,
 * while the rest return their results directly. Many patient operations take an iAuthData that
 * carries the user, password, platform and app version.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Data.EntitiesWS;
using Valrolin.mylife.Data.Entities;

namespace Valrolin.mylife.Data.DataSource
{
    public interface IOnlineDataSource
    {
        cValrolinDistributorDTO[] GetValrolinDistributors();

        Guid SynchronizePatientData(Guid poPatientID, iAuthData poAuthData, aChoosePatientProfileDialog poDialog);

        DateTime? GetLastSynchronizationDateTime(Guid poPatientId);

        cDeviceTypeDTO[] GetDeviceTypes();

        Task<string> CheckForUpdateAsync(string ptAuthToken, ePlatform piPlatform, string ptVersion,
            string ptLanguage);

        Task<bool> SyncDistributors(string ptAuthtoken);

        Task<string> SendSupportDetails(byte[] poLogFile, byte[] poSettingsFile, List<KeyValuePair<string, string>> poParams,
            int plattform, string ptCountry);

        Task<bool> InvitePatient(cPatientDTO poPatient, string ptLanguage, iAuthData poAuthData);

        cPatientDTO GetPatientForDataUploader(Guid poPatientId, iAuthData moAuthData, Guid poPatientOnlineId);
        
        /// <summary>
        /// Reports progress through callbacks. The patient Guid goes to the added or deleted
        /// callback for each such patient, and a parameterless callback runs when data sharing
        /// finishes. The bool result comes with a text in ptErrorText, and poToken allows the call
        /// to be cancelled.
        /// </summary>
        bool SyncPatientList(iAuthData poAuthData, System.Threading.CancellationToken poToken,
            Action<Guid> poOnPatientAdded,
            Action<Guid> poOnPatientDeleted, Action poOnPatientDataSharingFinished, out string ptErrorText);

        int GetPatientCount(iAuthData poAuthData);

        bool getOnlinePatientListInformation(iAuthData poAuthData);

        eAuthStatus AuthenticateUser(iAuthData poAuthData);
        Task<string> GetServiceAddress(string ptLogin);
        void RecreateWebServiceProxy(string ptBaseUrl);

        List<cPatientRightsDTO> GetCloudPatientsSyncInfo(iAuthData poAuthData);

        List<cLanguagePackDTO> CheckForLanguageUpdates(ePlatform pePlatform, string ptVersion, DateTime poLastUpdate);

        /// <summary>
        /// There are two overloads, and they differ only in how the caller is identified: this one
        /// takes iAuthData, and the next takes a token string, with the same patient id and date
        /// range.
        /// </summary>
        Task<bool> GetCGMReadings(Guid poOnlinePatientId, iAuthData poAuthData, DateTime poDateFrom, DateTime poDateTo);
        
        Task<bool> GetCGMReadings(Guid poOnlinePatientId, DateTime poDateFrom, DateTime poDateTo, string ptOldCloudToken);
    }
}
