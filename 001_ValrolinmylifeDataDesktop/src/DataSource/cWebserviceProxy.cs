using Valrolin.mylife.Core.ToggleSwitch;
using Valrolin.mylife.Core.Logging;
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.Configuration;
namespace Valrolin.mylife.Data.Desktop.DataSource {
    /// <summary>
    /// Single instance of this class should be used to create service clients to talk to the webservices
    /// </summary>
    public class cWebserviceProxy  {
        /// <summary>
        /// service path alone could be used for configuration files, because in most cases service URL and path are configured separately 
        /// </summary>
        public const string AUTH_SERVICE_PATH = "/mylifeAuthService/MylifeAuthService.svc";
        /// <summary>
        /// service path alone could be used for configuration files, because in most cases service URL and path are configured separately 
        /// </summary>
        public const string CLOUD_SERVICE_PATH = "/mylifeCloudService/MylifeCloudService.svc";
        /// <summary>
        /// service path alone could be used for configuration files, because in most cases service URL and path are configured separately 
        /// </summary>
        public const string SYNC_SERVICE_PATH = "/mylifeSyncService/MylifeSyncService.svc";
        /// <summary>
        /// service path alone could be used for configuration files, because in most cases service URL and path are configured separately 
        /// </summary>
        public const string USER_LOCATION_SERVICE_PATH = "/UserLocationService/UserLocationService.svc";
        /// <summary>
        /// Used only when the base URL is null or empty; a malformed URL falls back to a brand host
        /// instead.
        /// </summary>
        public const string BASE_SERVICE_URL_DEFAULT = "http://localhost:50203";
        public const string SETTING_WS_HTTP_BINDING_MTOM  = "WSHttpBindingMTOM";
        public const string SETTING_WS_HTTPS_BINDING_MTOM = "WSHttpsBindingMTOM";

        /// <summary>
        /// because the endpoint objects are immutable, we can set and cache them here
        /// </summary>
        private EndpointAddress moAuthServiceAddress;
        private EndpointAddress moCloudServiceAddress;
        private EndpointAddress moSyncServiceAddress;
        private EndpointAddress moUserLocationServiceAddress;
        private EndpointAddress moRestCloudServiceAddress;
        private Binding moWSBindingMTOM;

        public cWebserviceProxy(string ptWebserviceBaseUrl) {
            string lcBaseUrl;

            // Every endpoint below is built from this one base, so a bad value here would break
            // every client at once.
            if (String.IsNullOrEmpty(ptWebserviceBaseUrl)) {
                lcBaseUrl = BASE_SERVICE_URL_DEFAULT;
            } else if (!System.Uri.IsWellFormedUriString(ptWebserviceBaseUrl, System.UriKind.Absolute)) {
                aLogger.LogWarning(this, "invalid base address: " + ptWebserviceBaseUrl);
                // The brand decides which public host replaces a malformed address; the bad value
                // is only logged.
                if (cToggleSwitchService.Instance.IsNonMylifeBrand)
                {
                    lcBaseUrl = "https://partner-cloud.example";
                } else {
                    lcBaseUrl = "https://main-cloud.example";
                }
            }
            else {
                lcBaseUrl = ptWebserviceBaseUrl;
            }

            // Paths start with a slash, so the base must not end with one, or the URL gets a
            // double slash.
            moAuthServiceAddress    = new EndpointAddress(lcBaseUrl + AUTH_SERVICE_PATH);
            moCloudServiceAddress   = new EndpointAddress(lcBaseUrl + CLOUD_SERVICE_PATH);
            moSyncServiceAddress    = new EndpointAddress(lcBaseUrl + SYNC_SERVICE_PATH);
            // The REST address takes the base alone, with no service path appended.
            moRestCloudServiceAddress = new EndpointAddress(lcBaseUrl);

            if (lcBaseUrl.ToLower().StartsWith(Uri.UriSchemeHttps)) {
                // The named binding is read from the app config, so both names must exist there.
                moWSBindingMTOM = WSHttpBindingFromConfig(SETTING_WS_HTTPS_BINDING_MTOM);
            } else {
                moWSBindingMTOM = WSHttpBindingFromConfig(SETTING_WS_HTTP_BINDING_MTOM);
            }

        }

        /// <summary>
        /// What WSHttpBinding(string) does for the settings the config sets (Mono's WCF implements
        /// neither that constructor nor ApplyConfiguration).
        /// </summary>
        private static WSHttpBinding WSHttpBindingFromConfig(string ptName) {
            var loElement = ((BindingsSection) ConfigurationManager.GetSection("system.serviceModel/bindings")).WSHttpBinding.Bindings[ptName];
            var loBinding = new WSHttpBinding(loElement.Security.Mode) { MessageEncoding = loElement.MessageEncoding, MaxReceivedMessageSize = loElement.MaxReceivedMessageSize };
            loBinding.ReaderQuotas.MaxArrayLength = loElement.ReaderQuotas.MaxArrayLength;
            loBinding.ReaderQuotas.MaxStringContentLength = loElement.ReaderQuotas.MaxStringContentLength;
            return loBinding;
        }

        /// <summary>
        /// Each call returns a new client that the caller must close. All clients share one
        /// binding.
        /// </summary>
        public AuthServiceReference.MylifeAuthServiceClient GetAuthService() {
            return new AuthServiceReference.MylifeAuthServiceClient(moWSBindingMTOM, moAuthServiceAddress);
        }

        public CloudServiceReference.MylifeCloudServiceClient GetCloudService() {
            return new CloudServiceReference.MylifeCloudServiceClient(moWSBindingMTOM, moCloudServiceAddress);
        }

        public SyncServiceReference.MylifeSyncServiceClient GetSyncService() {
            return new SyncServiceReference.MylifeSyncServiceClient(moWSBindingMTOM, moSyncServiceAddress);
        }

        public UserLocationService.UserLocationServiceClient GetUserLocationService(string ptAddress) {
            // Unlike the base URL, this address gets no null or format check and no fallback. Each
            // call also overwrites the stored address.
            moUserLocationServiceAddress = new EndpointAddress(ptAddress + USER_LOCATION_SERVICE_PATH);
            return new UserLocationService.UserLocationServiceClient(moWSBindingMTOM, moUserLocationServiceAddress);
        }

        public string GetRestCloudServiceUrl() {
            return moRestCloudServiceAddress.ToString();
        }
    }
}
