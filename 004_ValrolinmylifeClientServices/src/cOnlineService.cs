/*
 * Connects the client to the online service by forwarding calls for synchronisation, distributor
 * lists, shared patient lists, patient invitations and CGM readings to the online data source,
 * passing along the stored login data. Where an async method is offered, blocking data source
 * calls run on the thread pool through Task.Run. The nested cDialog lets the data source ask the
 * user questions during synchronisation through the message service. CGM readings pass through a
 * cache, which is filled from the online source only when it reports that an update is needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Valrolin.mylife.Apps.Services.RestCloud.Model;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services.EntityFactories;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.Data.DataSource;
using Valrolin.mylife.Data.Entities;

namespace Valrolin.mylife.Client.Services
{
    public class cOnlineService : IOnlineService
    {
        private readonly IEventDataSource moEventDataSource;
        private readonly IOnlineDataSource moOnlineDataSource;
        private readonly IExecutionContext moExecutionContext;
        private readonly iMessageService moMessageService;
        private readonly cPatientFactory moPatientFactory;
        private iAuthData moAuthData;
        private readonly ICgmDataCache moCgmDataCache;

        public cOnlineService(iDataSources poDataSources, IExecutionContext poExecutionContext, iMessageService poMessageService, cPatientFactory poPatientFactory, iAuthData poAuthData,
            ICgmDataCache poCgmDataCache, cDateTimeService poDateTimeService)
        {
            this.moEventDataSource = poDataSources.GetEventDataSource();
            this.moOnlineDataSource = poDataSources.GetOnlineDataSource(poDateTimeService);
            this.moExecutionContext = poExecutionContext;
            this.moMessageService = poMessageService;
            this.moPatientFactory = poPatientFactory;
            this.moAuthData = poAuthData;
            this.moCgmDataCache = poCgmDataCache;
        }

        public NodaTime.LocalDateTime? GetLastSynchronizationDateTime(Guid poPatientId)
        {
            DateTime? loLastLocalSynchronizationDateTime = this.moOnlineDataSource.GetLastSynchronizationDateTime(poPatientId);
            // A null stored time stays null. Otherwise ToLocalTime converts the value from UTC
            // before it becomes a NodaTime local date and time; a value of unspecified kind is
            // taken as UTC, and one already local is kept as it is.
            return loLastLocalSynchronizationDateTime != null ? NodaTime.LocalDateTime.FromDateTime(((DateTime)loLastLocalSynchronizationDateTime).ToLocalTime()) : null;
        }

        public cValrolinDistributorDTO[] GetValrolinDistributors(string pCountryName)
        {
            cValrolinDistributorDTO[] valrolinDistributors = this.moOnlineDataSource.GetValrolinDistributors();

            // The country match is exact string equality, case included, so no match gives an
            // empty array. The remaining distributors are sorted by Name1.
            return valrolinDistributors
                .Where(item => item.Country == pCountryName)
                .OrderBy(item => item.Name1)
                .ToArray();
        }

        public async Task<cPatientDTO> GetPatientForDataUploader(Guid poPatientId, ePlatform pePlatform, string ptAppVersion, Guid poPatientOnlineId)
        {
            // Runs the blocking data source call on the thread pool so that the awaiting caller is
            // not held up.
            Func<cPatientDTO> loFunc = () => moOnlineDataSource.GetPatientForDataUploader(poPatientId, this.moAuthData, poPatientOnlineId);
            return await Task.Run(loFunc);
        }

        public async Task<Guid> SynchronizeWithOnlineStorageAsync(Guid poPatientId, ePlatform pePlatform, string ptAppVersion)
        {
            Func<Guid> loSynchronizeWithOnlineStorage = () => SynchronizeWithOnlineStorage(poPatientId, pePlatform, ptAppVersion);

            return await Task.Run(loSynchronizeWithOnlineStorage);
        }

        public Guid SynchronizeWithOnlineStorage(Guid poPatientId, ePlatform pePlatform, string ptAppVersion)
        {
            // Each call passes a new cDialog so the data source can show the profile choice and
            // error prompts. The returned Guid is whatever the data source yields.
            return moOnlineDataSource.SynchronizePatientData(poPatientId, this.moAuthData, new cDialog(this.moMessageService));
        }

        public string[] GetDistributorCountries()
        {
            // Sorting before Distinct still gives a sorted result, because LINQ's Distinct keeps
            // the first of each value in input order. For example, countries B, A, B become A, B.
            string[] loCountries = moOnlineDataSource.GetValrolinDistributors()
                .Select(item => item.Country)
                .OrderBy(country => country)
                .Distinct()
                .ToArray();

            return loCountries;
        }

        /// <summary>
        /// Adapter that the online data source calls back into during synchronisation to ask the
        /// user something. Each method turns one prompt into one message service call.
        /// </summary>
        private class cDialog : aChoosePatientProfileDialog
        {
            private iMessageService moMessageService;

            public cDialog(iMessageService poMessageService)
            {
                this.moMessageService = poMessageService;
            }

            public override OKCancelResult ShowOKCancelMessage()
            {
                string ltCaption = MylifeTranslationDesigner.GetString("TitleChoosePatientProfile");
                string ltMessage = MylifeTranslationDesigner.GetString("ProfileOverrideClientDialog");

                // A positive answer from the question box maps to OK, and any other answer maps to
                // CANCEL.
                if (this.moMessageService.DisplayMessageDispatched(ltCaption, ltMessage, TypeOfMessage.Question, true, true))
                {
                    return OKCancelResult.OK;
                }

                return OKCancelResult.CANCEL;
            }

            public override ClientServerCancelResult ShowClientServerCancelMessage()
            {
                // The profile choice is left wholly to the message service.
                return moMessageService.ChooseProfile();
            }

            public override void ShowAuthErrorMessage()
            {
                this.moMessageService.DisplayMessageDispatched(
                    MylifeTranslationDesigner.GetString("Error"),
                    MylifeTranslationDesigner.GetString("UserNotAuthenticated"),
                    TypeOfMessage.Error, false, true);
            }
        }

        public static string GetAppVersionLong()
        {
            Version vers = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

            return string.Format("{0}.{1}.{2}.{3}", vers.Major, vers.Minor, vers.Build, vers.Revision);
        }

        public void SyncPatientList(CancellationToken poCancellationToken, Action<Guid> poOnPatientAdded, Action<Guid> poOnPatientDeleted, Action poOnPatientDataSharingFinished)
        {
            string msg;
            // Without both a user name and a password, nothing is synced and no message is shown.
            if (!string.IsNullOrEmpty(this.moAuthData.User) && !string.IsNullOrEmpty(this.moAuthData.Password))
            {
                if (!this.moOnlineDataSource.SyncPatientList(this.moAuthData, poCancellationToken, poOnPatientAdded, poOnPatientDeleted, poOnPatientDataSharingFinished, out msg))
                {
                    // A failure that comes with a cancellation request stays silent; only other
                    // failures are reported.
                    if (!poCancellationToken.IsCancellationRequested)
                    {
                        // Only a null message is replaced by the generic text; an empty message is
                        // shown as it is.
                        if (msg == null) 
                        {                            
                            msg = MylifeTranslationDesigner.GetString("Error_SyncPatientListFailed");
                        }
                        this.moMessageService.ShowWhenMainWIndowInForeGroundAsync(MylifeTranslationDesigner.GetString("Error"), msg, TypeOfMessage.Error, false, false);
                    }
                }
            }
        }

        public void getOnlinePatientListInformation()
        {
            // Same credential guard as SyncPatientList: with no user name or password, the call
            // does nothing.
            if (!string.IsNullOrEmpty(this.moAuthData.User) && !string.IsNullOrEmpty(this.moAuthData.Password))
            {
                this.moOnlineDataSource.getOnlinePatientListInformation(this.moAuthData);
            }
        }

        public async Task<bool> InvitePatient(cPatient poPatient)
        {
            var loPatientDataTransport = this.moPatientFactory.ToDataTransport(poPatient);
            // Sends the name of the user's UI language along with the invitation.
            var loLanguage = this.moExecutionContext.GetUserPreferences().UiLanguage.Name;
            return await this.moOnlineDataSource.InvitePatient(loPatientDataTransport, loLanguage, moAuthData);
        }

        public async Task<string> GetServiceAddress(string ptLogin)
        {
            return await moOnlineDataSource.GetServiceAddress(ptLogin);
        }

        public async Task<IList<cCGMReading>> GetCGMReadingsAsync(Guid poOnlinePatientId, DateTime poDateFrom, DateTime poDateTo, string ptOldCloudAuthToken = null)
        {
            // The online source is asked only when the cache says the requested range needs an
            // update. Either fetch is awaited only for its effect, and the readings are then read
            // from the cache.
            if (this.moCgmDataCache.IsUpdateNeeded(poOnlinePatientId, poDateFrom, poDateTo))
            {
                // Without an old cloud token the stored login data is used; when a token is given,
                // it is used instead.
                if (ptOldCloudAuthToken == null)
                {
                    await moOnlineDataSource.GetCGMReadings(poOnlinePatientId, this.moAuthData, poDateFrom, poDateTo);
                }
                else
                {
                    await moOnlineDataSource.GetCGMReadings(poOnlinePatientId, poDateFrom, poDateTo, ptOldCloudAuthToken);
                }
            }
            // Only the cache read is guarded: its exceptions are logged and turn into an empty
            // list, while exceptions from the online fetch above reach the caller.
            try
            {
                return moCgmDataCache.GetCgmEntries(poDateFrom, poDateTo, poOnlinePatientId);
            }
            catch (Exception ex)
            {
                aLogger.LogException(this, ex, "CGM data fetch failure");
                return new List<cCGMReading>();
            }
        }
    }
}
