/*
 * Prepares the desktop application at start and releases its resources at quit. Initialize makes
 * sure the user data directory exists, starts the logger under the per-user application data path,
 * logs the entry assembly version, and then tries to restore settings from a versioned folder
 * under the system temp path. A failed restore is logged and does not stop startup, but a data
 * directory that cannot be created throws. CleanUp deletes the registered temporary files and then
 * disposes three caches. The temp file deleter is taken from the deletion service in the
 * constructor and is bound to the application service.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage.Language;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Cache;
using Valrolin.mylife.Data.DataSource;
using Valrolin.mylife.Data.EventHandler;



namespace Valrolin.mylife.Client.DesktopUI.Code {
    public class cApplicationStartupAndCleanup {
        private readonly iApplicationSettings moApplicationSettings;
        private readonly cTempFileDeletion moTempFileDeletion;
        private readonly iApplicationService moApplicationService;

        public cApplicationStartupAndCleanup(cTempFileDeletionService poDeletionService, iApplicationService poApplicationService, iApplicationSettings applicationSettings) {
            moApplicationSettings = applicationSettings;
            moApplicationService = poApplicationService;
            // The deleter is tied to the same application service that is used for the paths
            // below, so CleanUp removes the files registered through that service.
            moTempFileDeletion = poDeletionService.GetTempFileDeleter(poApplicationService);
        }

        public void Initialize() {
            //Data Directory      
            string loUserDataDirectory = moApplicationSettings.UserDataDirectoryPath;
            // The path comes from the settings, which may first apply a pending data directory
            // change or fall back to a default.
            if (!Directory.Exists(loUserDataDirectory)) {
                try {
                    Directory.CreateDirectory(loUserDataDirectory);
                } catch (Exception e) {
                    // This is the only step in Initialize that aborts startup; the original
                    // exception is kept as the inner exception.
                    throw new Exception("Can not create data directory: " + loUserDataDirectory, e);
                }
            }

            //Logger
            Logger.Initialize(moApplicationService.GetCurrentUserApplicationDataPath());
            aLogger.LogInfo(this, "Start Application, Version: "+System.Reflection.Assembly.GetEntryAssembly().GetName().Version);

            //Restore Settings
            try {
                // A restore failure, including a missing target directory or a failed delete of
                // the temp folder, ends up in this catch.
                restoreSettingsFromUpdate();
            } catch (Exception loException) {
                aLogger.LogError(this, "Restoring old Settings failed: " + loException.Message + Environment.NewLine + loException.StackTrace);
            }
        }

        /// <summary>
        /// Restore setting from newer version if the new UpdateVersion directory is empty
        /// </summary>
        private void restoreSettingsFromUpdate() {
            aLogger.LogDebug(this, "starting restoreSettingsFromUpdate");
            // Path.GetTempPath already ends with a separator, so the folder sits directly in the
            // temp directory, named "mylife" followed by the long app version.
            string oldSetting = Path.GetTempPath() + "mylife" + cOnlineServiceWrapper.GetAppVersionLong();
            // The trailing backslash makes the target root in the Replace calls below end with a
            // separator.
            string newSetting = moApplicationService.GetCurrentUserApplicationDataPath() + @"\";
            // A restore only happens when the temp folder exists and the per-user folder has fewer
            // than 3 top-level entries (files and directories counted together). If the per-user
            // folder does not exist, EnumerateFileSystemEntries throws and Initialize logs the
            // error.
            if (Directory.Exists(oldSetting) && Directory.EnumerateFileSystemEntries(newSetting).Count() < 3) {
                aLogger.LogInfo(this, "Old Settings found in temp Start Restoring old settings");
                //Create all Directory
                foreach (string dirPath in Directory.GetDirectories(oldSetting, "*", SearchOption.AllDirectories)) {
                    try {
                        // The whole directory tree is created before any file is copied, so every
                        // File.Copy target folder already exists.
                        Directory.CreateDirectory(dirPath.Replace(oldSetting, newSetting));
                    } catch (Exception e) {
                        aLogger.LogError(this, "Could not restore " + dirPath + ", " + e.Message);
                    }
                }
                //Copy all Files
                foreach (string file in Directory.GetFiles(oldSetting, "*.mylife", SearchOption.AllDirectories)) {
                    try {
                        // Only files with the .mylife extension are copied, and any whose full
                        // path contains "devices_" is skipped.
                        if (file.Contains("devices_")) {
                            continue;
                        }
                        // Overwrite is true, so existing files in the per-user folder are replaced
                        // by the temp copies.
                        File.Copy(file, file.Replace(oldSetting, newSetting), true);
                    } catch (Exception e) {
                        aLogger.LogError(this, "Could not restore " + file + ", " + e.Message);
                    }
                }
                // The temp folder is removed recursively even when some copies failed; those
                // failures are only in the log.
                Directory.Delete(oldSetting, true);
                aLogger.LogInfo(this, "Restored old Settings successfully");
            }
            aLogger.LogDebug(this, "Finished restoreSettingsFromUpdate");
        }

        public void CheckForLanguageUpdate(IExecutionContext poExecutionContext) {
        }

        public void CleanUp() {
            aLogger.LogInfo(this, "Quit Application");
            // Temporary files are deleted first, and then the event, profile and user settings
            // caches are disposed in that order.
            moTempFileDeletion.DeleteTemporaryFiles();
            cCacheEvent.EventCacheSinglePatient.DisposeInstance();
            cCacheProfile.DisposeInstance();
            cCacheUserSettings.DisposeInstance();
        }
    }
}
