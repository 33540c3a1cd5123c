/*
 * Process-wide settings object, created on first use, that keeps four string settings in
 * NSUserDefaults, each encrypted by StringCipher under a fixed key name. Creating it reads the
 * stored language, falls back to the default culture when none is stored, and applies that culture
 * to the translation resources and the current thread.
 */
using Valrolin.mylife.Core.AppLanguage;
using MacUploader.Encryption;
using Valrolin.mylife.Data.EntitiesWS;

namespace MacUploader
{
    public class cSettings
    {
        public enum eSettingsKey
        {
            Login,
            Password,
            Language,
            Country
        }

        private static cSettings moInstance;

        public static cSettings Instance
        {
            get
            {
                if (moInstance == null)
                {
                    moInstance = new cSettings();
                }
                return moInstance;
            }
        }

        public cApplicationUpdateDTO ApplicationUpdateDTO { get; set; }

        /// <summary>
        /// Static and initialized from the language service's default culture. CurrentCulture reads
        /// and writes this field, and the constructor uses its initial value as the fallback.
        /// </summary>
        private static string mtCultureInfo = cLanguageService.Instance.DefaultCulture;
        public string CurrentCulture
        {
            get { return mtCultureInfo; }
            private set { mtCultureInfo = value; }
        }

        public System.Globalization.CultureInfo CurrentCultureInfo
        {
            // Builds a new CultureInfo on every access, and a culture name that .NET does not
            // recognize makes it throw.
            get { return new System.Globalization.CultureInfo(CurrentCulture); }
        }

        private bool mbIsLiveSystem;
        public bool IsLiveSystem
        {
            get { return mbIsLiveSystem; }
            set { mbIsLiveSystem = value; }
        }

        private string mtLoginKey = "DataUploader2531987712";
        private string mtPassKey = "DataUploader1990408909";
        private string mtLanguage = "DataUploader0325461993";
        private string mtCountry = "DataUploader9471108159";

        private cSettings()
        {
            // Every instance starts on the live system, and only the setter changes that.
            mbIsLiveSystem = true;

            var ltCulture = GetSetting(mtLanguage);
            if (string.IsNullOrWhiteSpace(ltCulture))
            {
                ltCulture = mtCultureInfo;
            }

            ChangeCulture(ltCulture);
        }

        /// <summary>
        /// Sets the translation culture and only the calling thread's culture and UI culture, so
        /// other threads keep theirs. The value is not saved here; SaveSettings with Language does
        /// that.
        /// </summary>
        public void ChangeCulture(string ptCulture)
        {
            CurrentCulture = ptCulture;
            Valrolin.mylife.Core.AppLanguage.MylifeTranslation.Culture = CurrentCultureInfo;

            System.Threading.Thread.CurrentThread.CurrentCulture = CurrentCultureInfo;
            System.Threading.Thread.CurrentThread.CurrentUICulture = CurrentCultureInfo;
        }

        #region keychain
        /// <summary>
        /// Maps each enum value to its storage key. Any value outside the four, such as a cast
        /// integer, throws NotImplementedException.
        /// </summary>
        public string GetSettings(eSettingsKey peSettingsKey)
        {
            if (peSettingsKey == eSettingsKey.Country)
            {
                return GetSetting(mtCountry);
            }
            else if (peSettingsKey == eSettingsKey.Language)
            {
                return GetSetting(mtLanguage);
            }
            else if (peSettingsKey == eSettingsKey.Login)
            {
                return GetSetting(mtLoginKey);
            }
            else if (peSettingsKey == eSettingsKey.Password)
            {
                return GetSetting(mtPassKey);
            }
            else
                throw new System.NotImplementedException(peSettingsKey + " not implemented in cSettings.GetSettings");
        }

        /// <summary>
        /// A missing key yields an empty string, which the constructor's IsNullOrWhiteSpace check
        /// treats as no stored language. A present key is decrypted before it is returned.
        /// </summary>
        private string GetSetting(string ptSettingKey)
        {
            if (Foundation.NSUserDefaults.StandardUserDefaults[ptSettingKey] != null)
            {
                return Encryption.StringCipher.Decrypt(Foundation.NSUserDefaults.StandardUserDefaults.StringForKey(ptSettingKey));
            }
            return "";
        }

        public void SaveSettings(eSettingsKey peSettingsKey, string ptValue)
        {
            if (peSettingsKey == eSettingsKey.Country)
            {
                SaveSettings(mtCountry, ptValue);
            }
            else if (peSettingsKey == eSettingsKey.Language)
            {
                SaveSettings(mtLanguage, ptValue);
            }
            else if (peSettingsKey == eSettingsKey.Login)
            {
                SaveSettings(mtLoginKey, ptValue);
            }
            else if (peSettingsKey == eSettingsKey.Password)
            {
                SaveSettings(mtPassKey, ptValue);
            }
            else
                throw new System.NotImplementedException(peSettingsKey + " not yet implemented in cSettings.SaveSettings");
        }

        /// <summary>
        /// Encrypts the value before storing it, so GetSetting must decrypt what it reads back.
        /// </summary>
        private void SaveSettings(string ptSettingsKey, string ptValue)
        {
            var ltKey = new Foundation.NSString(ptSettingsKey);
            var ltValue = new Foundation.NSString(Encryption.StringCipher.Encrypt(ptValue));
            Foundation.NSUserDefaults.StandardUserDefaults.SetValueForKey(ltValue, ltKey);
        }

        public static string GetAppVersion()
        {
            // Reads the short version string from the main bundle's Info dictionary.
            return Foundation.NSBundle.MainBundle.InfoDictionary["CFBundleShortVersionString"].ToString();
        }
        #endregion keychain
    }
}
