/*
 * Holds string constants for the data layer: app-setting keys, the user location service path,
 * binding setting names, a support-number format and file-name suffixes.
 */
namespace Valrolin.mylife.WebService.Data.Constants
{
    public class cConstants
    {
        public const string APP_SETTING_KEY_COUNTRY_SELECTOR_ADDRESS = "CountrySelectorAddress";
        public const string APP_SETTING_KEY_SUPPORT_PATH = "SupportPath";
        public const string USER_LOCATION_SERVICE_PATH = "/UserLocationService/UserLocationService.svc";

        public const string SETTING_WS_HTTP_BINDING_MTOM = "WSHttpBindingMTOM";
        public const string SETTING_WS_HTTPS_BINDING_MTOM = "WSHttpsBindingMTOM";

        /// <summary>
        /// Composite format with four placeholders, so string.Format needs four arguments here.
        /// </summary>
        public const string SUPPORT_NUMBER_PATTERN = "MLS-{0}-{1}-{2}-{3}";

        public const string SUPPORT_LOG_FILE_POSTFIX = "_log.zip";
        public const string SUPPORT_SETTINGS_FILE_POSTFIX = "_settings.mylife";
    }
}
