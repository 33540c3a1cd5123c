/*
 * Builds every data source through the desktop factory, passing storage paths and the matching
 * event objects from the exception handler. The device, event, patient and online sources are
 * rooted at PatientPreferencesPath, which is read from a user data source. Each of these calls
 * therefore first asks the factory for a user data source in the per-user application data folder.
 * The global source uses the installation-wide data path. This class keeps no data source itself:
 * each getter asks the factory again.
 */
using Autofac;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.Data.DataSource;
using Valrolin.mylife.Data.Desktop;
using Valrolin.mylife.Data.EventHandler;

namespace Valrolin.mylife.Client.DesktopUI.Code {
    internal class cDesktopDataSources : iDataSources
    {
        private readonly iApplicationService moApplicationService;
        private readonly iApplicationSettings moApplicationSettings;
        private readonly cDesktopDalExceptionHandler moDalExceptionHandler;
        private readonly cDesktopDataSourceFactory moDataSourceFactory;
        private readonly cDesktopUserLoginService moDesktopUserLoginService;

        public cDesktopDataSources(iApplicationSettings poApplicationSettings, cDesktopDataSourceFactory poDataSourceFactory, iApplicationService poApplicationService, cDesktopDalExceptionHandler poExceptionHandler, cDesktopUserLoginService poDesktopUserLoginService)
        {
            this.moApplicationSettings = poApplicationSettings;
            this.moDataSourceFactory = poDataSourceFactory;
            this.moApplicationService = poApplicationService;
            this.moDalExceptionHandler = poExceptionHandler;
            this.moDesktopUserLoginService = poDesktopUserLoginService;
            
        }
        public IDeviceDataSource GetDeviceDataSource()
        {
            
            // The device source gets only the profile events, so its errors reach the shared
            // exception handler.
            return moDataSourceFactory.GetDeviceDataSource(GetUserDataSource().GetUserPreferences().PatientPreferencesPath, moDalExceptionHandler.ProfileAsyncEvents);
        }
        public cProfileAsyncEvents ProfileAsyncEvents
        {
            get
            {
                // This exposes the same instance that the data sources receive, so subscribers see
                // the same notifications.
                return moDalExceptionHandler.ProfileAsyncEvents;
            }
        }
        public cEventAsyncEvents EventAsyncEvents
        {
            get
            {
                return moDalExceptionHandler.EventAsyncEvents;
            }
        }
        public IEventDataSource GetEventDataSource()
        {
            
            // The event source is the only local source that receives both the event and the
            // profile event objects.
            return moDataSourceFactory.GetEventDataSource(GetUserDataSource().GetUserPreferences().PatientPreferencesPath, moDalExceptionHandler.EventAsyncEvents, moDalExceptionHandler.ProfileAsyncEvents);
        }
        public IPatientDataSource GetPatientDataSource()
        {
            
            return moDataSourceFactory.GetPatientDataSource(GetUserDataSource().GetUserPreferences().PatientPreferencesPath, moDalExceptionHandler.ProfileAsyncEvents);
        }
        public IUserDataSource GetUserDataSource()
        {
            
            // The user data source is rooted at the per-user application data path. It reports
            // through the handler that is shared with the online source.
            return moDataSourceFactory.GetUserDataSource(moApplicationService.GetCurrentUserApplicationDataPath(), moDalExceptionHandler.UserSettingsAsyncEvents);
        }
        public IGlobalDataSource GetGlobalDataSource()
        {
            
            // The global source uses the install-wide data path from the application service
            // instead of the per-user path.
            return moDataSourceFactory.GetGlobalDataSource(moApplicationService.GetLocalApplicationDataPath(), moDalExceptionHandler.UserSettingsAsyncEvents);
        }
        public IOnlineDataSource GetOnlineDataSource(cDateTimeService poDateTimeService)
        {
            
            // GetUserDataSource is called three times here, once for each preference value. The
            // online source gets all three event objects and the logged-in user's id.
            return moDataSourceFactory.GetOnlineDataSource(GetUserDataSource().GetUserPreferences().PatientPreferencesPath, moApplicationService.GetCurrentUserApplicationDataPath(), moDesktopUserLoginService.GetUserId(),
            GetUserDataSource().GetUserPreferences().WebserviceBaseUrl, GetUserDataSource().GetUserPreferences().InstallationCountryName, moDalExceptionHandler.OnlineAsyncEvents, moDalExceptionHandler.ProfileAsyncEvents, moDalExceptionHandler.EventAsyncEvents, poDateTimeService);
        }
        public IActivityDataSource GetActivityDataSource()
        {
            
            // The activity and distributor sources take only the per-user path and receive no
            // event objects.
            return moDataSourceFactory.GetActivityDataSource(moApplicationService.GetCurrentUserApplicationDataPath());
        }
        public iDistributorDataSource GetDistributorDataSource()
        {
            
            return moDataSourceFactory.GetLocalDistributorDataSource(moApplicationService.GetCurrentUserApplicationDataPath());
        }
    }
}
