/*
 * Keeps desktop settings in the persisted Settings.Default store: the Bluetooth adapter type and
 * the user data directory. A new data directory is not used at once. It is stored as a pending
 * path and takes over on a later read of UserDataDirectoryPath, if that directory exists by then.
 * A read can therefore change and save the settings.
 */
using Valrolin.mylife.Client.DesktopUI.Properties;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage.Language;
using System.IO;

namespace Valrolin.mylife.Client.DesktopUI.Code {
    public class cDesktopApplicationSettings : iApplicationSettings {

        private const string RELEASE_DATA_DIR = "Data";
#pragma warning disable CS0414 // Das dem Feld "cDesktopApplicationSettings.DEBUG_DATA_DIR" zugewiesene Feld wird nie verwendet.
        private const string DEBUG_DATA_DIR = "SampleData";
#pragma warning restore CS0414 // Das dem Feld "cDesktopApplicationSettings.DEBUG_DATA_DIR" zugewiesene Feld wird nie verwendet.


        private readonly iApplicationService moApplicationService;

        public cDesktopApplicationSettings(iApplicationService poApplicationService) {
            moApplicationService = poApplicationService;
        }

        public eQuarovoPumpBlueToothAdapterType QuarovoPumpBlueToothConnectionAdapterType { 
            get { 
                return GetQuarovoPumpBlueToothConnectionAdapterType();
            } 
            set { 
                SetQuarovoPumpBlueToothConnectionAdapterType(value);
            } 
        }

        public string UserDataDirectoryPath {
            get {
                return GetUserDataDirectoryPath();
            }
            set {
                SetUserDataDirectoryPath(value);
            }
        }

        private void SetUserDataDirectoryPath(string ptValue) {
            // Only the pending path is saved; UserDataFolderPath stays as it was until the next
            // read promotes the pending value.
            Settings.Default.UserDataFolderPathAfterRestart = ptValue;
            Settings.Default.Save();
        }

        private string GetUserDataDirectoryPath() {
            // The cases are checked in this order. If the pending directory exists, it becomes
            // current, the pending path is cleared, and both are saved. Otherwise, if the current
            // directory exists, it is returned unchanged. Otherwise the default under the per-user
            // data path is stored and returned. A pending directory wins even when the current one
            // exists.
            if (CurrentDataDirectoryExists() && !ChangeOfDataDirectoryNeeded()) {
                return Settings.Default.UserDataFolderPath;
            } else if (ChangeOfDataDirectoryNeeded()) {
                Settings.Default.UserDataFolderPath = Settings.Default.UserDataFolderPathAfterRestart;
                Settings.Default.UserDataFolderPathAfterRestart = string.Empty;
                Settings.Default.Save();
                return Settings.Default.UserDataFolderPath;
            } else {
                Settings.Default.UserDataFolderPath = GetDefaultUserDataDirectory();
                Settings.Default.Save();
                return Settings.Default.UserDataFolderPath;
            }
        }

        private bool ChangeOfDataDirectoryNeeded() {
            // Directory.Exists returns false for a null or empty path, so a cleared pending value
            // means no change is needed.
            return Directory.Exists(Settings.Default.UserDataFolderPathAfterRestart);
        }

        private bool CurrentDataDirectoryExists() {
            // The null guard turns a missing value into an empty string, and Directory.Exists
            // returns false for that.
            return Directory.Exists(Settings.Default.UserDataFolderPath ?? string.Empty);
        }

        /// <summary>
        /// For example AppData\Local\Valrolin\&lt;app name&gt;\Data.
        /// </summary>
        private string GetDefaultUserDataDirectory() {
            // The default directory is not created here; Initialize creates it at startup.
            return Path.Combine(moApplicationService.GetCurrentUserApplicationDataPath(), RELEASE_DATA_DIR);
        }

        private eQuarovoPumpBlueToothAdapterType GetQuarovoPumpBlueToothConnectionAdapterType() {
            return Settings.Default.QuarovoPumpBlueToothAdapterType;
        }

        private void SetQuarovoPumpBlueToothConnectionAdapterType(eQuarovoPumpBlueToothAdapterType peValue) {
            // No Save call follows, so the value persists only when Settings.Default.Save runs
            // elsewhere.
            Settings.Default.QuarovoPumpBlueToothAdapterType = peValue;
        }
    }
}
