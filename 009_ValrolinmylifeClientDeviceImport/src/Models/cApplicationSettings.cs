/*
 * Holds the user data folder path and the chosen pump Bluetooth adapter type. A newly set folder
 * path does not take effect at once. It is parked as a pending path and only takes over on a later
 * read of UserDataDirectoryPath, and only if that directory exists at that moment. When neither
 * the pending folder nor the current folder exists on disk, reads fall back to a Data folder under
 * the per-user application data path that the application service reports.
 */
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.Logging;
using System;
using System.IO;

namespace Valrolin.mylife.Client.DeviceImport.Models
{
    public class cApplicationSettings : iApplicationSettings
    {
        /// <summary>
        /// Supplies the per-user application data root that the default data folder is built on.
        /// </summary>
        readonly private iApplicationService moApplicationService;

        /// <summary>
        /// Pending folder. The UserDataDirectoryPath setter fills it, and it is cleared once it is
        /// promoted to the current folder.
        /// </summary>
        private string UserDataFolderPathAfterRestart = string.Empty;
        private string UserDataFolderPath = string.Empty;

        private eQuarovoPumpBlueToothAdapterType QuarovoPumpBlueToothAdapterType;

        private const string RELEASE_DATA_DIR = "Data";
        private const string DEBUG_DATA_DIR = "SampleData";

        public cApplicationSettings(iApplicationService poApplicationService)
        {
            moApplicationService = poApplicationService;
        }



        /// <summary>
        /// Gets/Sets used BlueTooth Adapter. 
        /// </summary>
        public eQuarovoPumpBlueToothAdapterType QuarovoPumpBlueToothConnectionAdapterType
        {
            get
            {
                return GetQuarovoPumpBlueToothConnectionAdapterType();
            }
            set
            {
                SetQuarovoPumpBlueToothConnectionAdapterType(value);
            }
        }

        /// <summary>
        /// Gets/Sets path of mylife user data folder
        /// </summary>
        public string UserDataDirectoryPath
        {
            get
            {
                return GetUserDataDirectoryPath();
            }
            set
            {
                SetUserDataDirectoryPath(value);
            }
        }

        private void SetUserDataDirectoryPath(string ptValue)
        {
            UserDataFolderPathAfterRestart = ptValue;
        }

        /// <summary>
        /// Checks in priority order. An existing current folder wins while no existing pending
        /// folder is waiting. An existing pending folder is promoted and cleared. Otherwise the
        /// default is stored and returned. A pending path whose directory does not exist stays
        /// pending and is checked again on every read.
        /// </summary>
        private string GetUserDataDirectoryPath()
        {
            if (CurrentDataDirectoryExists() && !ChangeOfDataDirectoryNeeded())                      
            {
                return UserDataFolderPath;
            }

            if (ChangeOfDataDirectoryNeeded())
            {
                UserDataFolderPath = UserDataFolderPathAfterRestart;
                UserDataFolderPathAfterRestart = string.Empty;
                return UserDataFolderPath;
            }

            UserDataFolderPath = GetDefaultUserDataDirectory();
            return UserDataFolderPath;
        }

        private bool ChangeOfDataDirectoryNeeded()
        {
            return Directory.Exists(UserDataFolderPathAfterRestart);
        }

        private bool CurrentDataDirectoryExists()
        {
            // Guards against a null current path. Directory.Exists returns false for an empty
            // path, so an unset folder falls through to the default.
            return Directory.Exists(UserDataFolderPath != null ? UserDataFolderPath : string.Empty);
        }
        private string GetDefaultUserDataDirectory()
        {
            return Path.Combine(moApplicationService.GetCurrentUserApplicationDataPath(), RELEASE_DATA_DIR);
        }        

        /// <summary>
        /// Gets the Blue Tooth Adapter Type.
        /// </summary>
        private eQuarovoPumpBlueToothAdapterType GetQuarovoPumpBlueToothConnectionAdapterType()
        {
            return this.QuarovoPumpBlueToothAdapterType;
        }

        /// <summary>
        /// Sets the Blue Tooth Adapter Type.
        /// </summary>
        private void SetQuarovoPumpBlueToothConnectionAdapterType(eQuarovoPumpBlueToothAdapterType peValue)
        {
            this.QuarovoPumpBlueToothAdapterType = peValue;
        }
    }
}
