/*
 * Contract for online operations: distributor lookups by country, patient synchronisation in
 * blocking and task-based forms, patient invitation and patient-list syncing, service address
 * lookup, and fetching CGM readings for a patient and a time range.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Valrolin.mylife.Apps.Services.RestCloud.Model;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Data.Entities;
using NodaTime;

namespace Valrolin.mylife.Client.Services
{
    public interface IOnlineService
    {
        cValrolinDistributorDTO[] GetValrolinDistributors(string ptCountryName);
        string[] GetDistributorCountries();
        LocalDateTime? GetLastSynchronizationDateTime(Guid poPatientId);
        Task<Guid> SynchronizeWithOnlineStorageAsync(Guid poPatientId, ePlatform pePlatform, string ptAppVersion);
        Guid SynchronizeWithOnlineStorage(Guid poPatientId, ePlatform pePlatform, string ptAppVersion);
        Task<cPatientDTO> GetPatientForDataUploader(Guid poPatientId, ePlatform pePlatform, string ptAppVersion, Guid poPatientOnlineId);
        Task<bool> InvitePatient(cPatient poPatient);
        /// <summary>
        /// Cancellation and progress go through the token and three callbacks, two of which receive
        /// the affected patient's Guid.
        /// </summary>
        void SyncPatientList(CancellationToken poCancellationToken, Action<Guid> poOnPatientAdded, Action<Guid> poOnPatientDeleted, Action poOnPatientDataSharingFinished);
        void getOnlinePatientListInformation();
        Task<string> GetServiceAddress(string ptLogin);
        /// <summary>
        /// ptOldCloudAuthToken is optional and defaults to null.
        /// </summary>
        Task<IList<cCGMReading>> GetCGMReadingsAsync(Guid poOnlinePatientId, DateTime poDateFrom, DateTime poDateTo, string ptOldCloudAuthToken = null);
    }
}
