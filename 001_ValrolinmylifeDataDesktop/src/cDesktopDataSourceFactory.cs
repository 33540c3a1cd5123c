/*
 * Builds each desktop data source on its first request and returns that same instance on every
 * later call, so a getter's arguments only matter the first time. The constructor receives the
 * REST service, crypto service and CGM cache, which only the REST cloud data source uses.
 * GetOnlineDataSource ties the others together: it fetches or creates the patient, event, device,
 * user and REST cloud sources through the same getters and passes them, with a new webservice
 * proxy, into one online data source.
 */
using Valrolin.mylife.Apps.Services.RestCloud.Service;
using Valrolin.mylife.Apps.Services.RestCloud.Utils;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Data.DataSource;
using Valrolin.mylife.Data.Desktop.DataSource;
using Valrolin.mylife.Data.EventHandler;
using Valrolin.mylife.Data.ZipFileAccess.DataSource;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Cache;

namespace Valrolin.mylife.Data.Desktop {
  public class cDesktopDataSourceFactory {
    /// <summary>
    /// Injected dependencies kept for GetRestCloudDataSource; nothing else in the factory reads
    /// them.
    /// </summary>
    private readonly iNextgenCloudRestService moNextgenCloudRestService;
    private readonly iCryptoRijndaelService moCryptoRijndaelService;
    private readonly ICgmDataCache moCgmDataCache;
    
    /// <summary>
    /// Lazily filled caches, one per kind of data source; null means not yet created.
    /// </summary>
    private IEventDataSource moEventDataSource;
    private IPatientDataSource moPatientDataSource;
    private IDeviceDataSource moDeviceDataSource;
    private IUserDataSource moUserDataSource;
    private IOnlineDataSource moOnlineDataSource;
    private IActivityDataSource moActivityDataSource;
    private iDistributorDataSource moDistributorLocalDataSource;
    private IGlobalDataSource moGlobalDataSource;
    private ICGMRestCloudDataSource moRestCloudDataSource;

    public cDesktopDataSourceFactory(iNextgenCloudRestService poNextgenCloudRestService,iCryptoRijndaelService poCryptoRijndaelService,ICgmDataCache poCgmDataCache) {
        moNextgenCloudRestService = poNextgenCloudRestService;
        moCryptoRijndaelService = poCryptoRijndaelService;
        moCgmDataCache = poCgmDataCache;
    }


    /// <summary>
    /// A later call with a different directory or different event objects still returns the first
    /// instance, which was built with the single-patient event cache.
    /// </summary>
    public IEventDataSource GetEventDataSource(string ptDirectory, cEventAsyncEvents poEventEvents, cProfileAsyncEvents poProfileEvents) {
      if (moEventDataSource != null) {
        return moEventDataSource;
      }

      moEventDataSource = new cEventDataSource(ptDirectory, poEventEvents, poProfileEvents, cCacheEvent.EventCacheSinglePatient);
      return moEventDataSource;
    }

    public IPatientDataSource GetPatientDataSource(string ptDirectory, cProfileAsyncEvents poProfileEvents) {
      if (moPatientDataSource != null) {
        return moPatientDataSource;
      }

      moPatientDataSource = new cPatientDataSource(ptDirectory, poProfileEvents, cCacheEvent.EventCacheSinglePatient);
      return moPatientDataSource;
    }

    public IDeviceDataSource GetDeviceDataSource(string ptDirectory, cProfileAsyncEvents poProfileEvents) {
      if (moDeviceDataSource != null) {
        return moDeviceDataSource;
      }
      moDeviceDataSource = new cDeviceDataSource(ptDirectory, poProfileEvents);
      return moDeviceDataSource;
    }

    public IUserDataSource GetUserDataSource(string ptDirectory, cAsyncExceptionHandler poAsyncExceptionHandler) {
      if (moUserDataSource != null) {
        return moUserDataSource;
      }
      // Passes the fixed key DESKTOPUSERID and a true flag to the user source.
      moUserDataSource = new cUserDataSource(ptDirectory, "DESKTOPUSERID", poAsyncExceptionHandler, true);
      return moUserDataSource;
    }

    public IGlobalDataSource GetGlobalDataSource(string ptDirectory, cAsyncExceptionHandler poAsyncExceptionHandler) {
      if (moGlobalDataSource != null) {
        return moGlobalDataSource;
      }

      moGlobalDataSource = new cGlobalDataSource(ptDirectory, poAsyncExceptionHandler, true);
      return moGlobalDataSource;
    }


    /// <summary>
    /// Patient, event and device sources come from the patient directory and the user source from
    /// the app directory; if any were created earlier, those cached instances are used whatever
    /// directories are passed here.
    /// </summary>
    public IOnlineDataSource GetOnlineDataSource(string ptPatientDirectory, string ptAppDirectory, string ptUser, string ptBaseWebserviceURL, string ptInstalationCountry, cAsyncExceptionHandler moAsyncExceptionHandler, cProfileAsyncEvents poProfileEvents, cEventAsyncEvents poEventEvents, cDateTimeService poDateTimeService) {
      if (moOnlineDataSource == null) {
        IPatientDataSource oPatientDataSource = GetPatientDataSource(ptPatientDirectory, poProfileEvents);
        IEventDataSource oEventDataSource = GetEventDataSource(ptPatientDirectory, poEventEvents, poProfileEvents);
        IDeviceDataSource oDeviceDataSource = GetDeviceDataSource(ptPatientDirectory, poProfileEvents);
        IUserDataSource oUserDataSource = GetUserDataSource(ptAppDirectory, moAsyncExceptionHandler);
        ICGMRestCloudDataSource oRestCloudDataSource = GetRestCloudDataSource(ptBaseWebserviceURL, ptInstalationCountry,poDateTimeService);
        
        // The online source gets its own webservice proxy for the base URL, separate from the one
        // wrapped inside the REST cloud source.
        moOnlineDataSource = new cOnlineDataSource(ptPatientDirectory, ptAppDirectory, new cWebserviceProxy(ptBaseWebserviceURL), oPatientDataSource, oEventDataSource, oDeviceDataSource, oUserDataSource , oRestCloudDataSource ,moAsyncExceptionHandler);
      }
      return moOnlineDataSource;
    }

    public IActivityDataSource GetActivityDataSource(string ptDirectory) {
      if (moActivityDataSource == null) {
        moActivityDataSource = new cActivityDataSource(ptDirectory);
      }
      return moActivityDataSource;
    }

    public iDistributorDataSource GetLocalDistributorDataSource(string ptDirectory) {
      if (moDistributorLocalDataSource == null) {
        moDistributorLocalDataSource = new cDistributorDataSource(ptDirectory);
      }
      return moDistributorLocalDataSource;
    }

    /// <summary>
    /// Wraps the injected Nextgen service and a new proxy for the base URL in a
    /// cCGMCloudRestService, then adds the crypto service, CGM cache, installation country and
    /// date-time service; later calls reuse the first instance, as with the other getters.
    /// </summary>
    public ICGMRestCloudDataSource GetRestCloudDataSource(string ptBaseWebserviceURL, string ptInstallationCountry, cDateTimeService poDateTimeService ) {
      if (moRestCloudDataSource == null) {
        moRestCloudDataSource = new cRestOnlineDataSource(new cCGMCloudRestService(moNextgenCloudRestService, new cWebserviceProxy(ptBaseWebserviceURL)), moCryptoRijndaelService, moCgmDataCache,ptInstallationCountry, poDateTimeService);
      }

      return moRestCloudDataSource;
    }
  }
}
