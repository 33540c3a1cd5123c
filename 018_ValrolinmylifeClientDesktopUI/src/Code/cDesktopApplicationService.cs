/*
 * Supplies desktop platform services: temporary files, per-user and install paths, the help
 * manual, the dialog service and access to the UI dispatcher. The manual path is
 * LOCAL_APPLICATION_DATA_PATH\Docs plus a brand-dependent file name with the locale, and falls
 * back to en-GB. It is quoted when it contains spaces. Opening the manual at a help mark loads a
 * name=destination mapping file on first use and passes a named-destination argument to a PDF
 * viewer. Three launchers are tried in turn. Temp files can be registered with a deleter that
 * removes them at cleanup.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage.Language;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Core.Common.Tools;
using System.Text;
using Valrolin.mylife.Client.CommonUI.Dialogs;
using Valrolin.mylife.Client.DesktopUI.Properties;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.ToggleSwitch;
using Application = System.Windows.Forms.Application;

namespace Valrolin.mylife.Client.DesktopUI.Code {

    /// <summary> This Class collects Services which are required by the different parts of the Application /></summary>
    public class cDesktopApplicationService : iApplicationService, iXamlClient {

        /// <summary>
        /// The deleter is bound to this service and collects the paths handed out by
        /// GetTempFileNameWithAutoDeletion.
        /// </summary>
        private readonly cTempFileDeletion moTempFileDeletion;
        private readonly cDesktopDialogService moDialogService;
        private const string DIR_DOCS = "Docs";
        private const string DIR_EVENT_TYPE_ICON = "EventTypeIcons";
        private const string DIR_TEMP = "Temp";
        private const string DIR_DATA = "Data";
        /// <summary>
        /// This is computed once, when the type is initialized, from the brand toggle. {0} takes
        /// the locale name, for example "en-GB" gives "mylife-manual_en-GB.pdf".
        /// </summary>
        private static string MANUAL_FILENAME_PATTERN = GetManualNamePattern();
        private const string HELP_MARK_FILE_PATH = "HelpMarkToPdfNamedDestination.txt";
        /// <summary>
        /// Keys are help-mark translations and values are PDF named destinations. The map stays
        /// empty until the first call to OpenUserManualAtMark.
        /// </summary>
        private readonly Dictionary<string, string> mhHelpMarkToPDFNamedDestinationMap;

        private static string GetManualNamePattern() {
            if (cToggleSwitchService.Instance.IsNonMylifeBrand) {
                return "Valrolin-manual_{0}.pdf";
            }

            return "mylife-manual_{0}.pdf";

        }
        public cDesktopApplicationService(cTempFileDeletionService poTempFileDeletionService) {
            moTempFileDeletion = poTempFileDeletionService.GetTempFileDeleter(this);
            mhHelpMarkToPDFNamedDestinationMap = new Dictionary<string, string>();
            moDialogService = new cDesktopDialogService();
        }

        /// <summary>
        /// The name is a new GUID in the temp directory. With pbCreateEmpty, a zero-length file is
        /// created and its handle is closed at once by the using block, so the caller can open it
        /// again.
        /// </summary>
        public string GetTempFileName(bool pbCreateEmpty = true) {
            string ptTempDataPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            if (pbCreateEmpty) {
                using (File.Create(ptTempDataPath)) {}
            }

            return ptTempDataPath;
        }

        public string GetTempFileNameWithAutoDeletion(bool pbCreateEmpty = true) {
            string ltTempPath = GetTempFileName(pbCreateEmpty);
            try {
                // The log call is guarded so that a logging failure cannot skip the deletion
                // registration below.
                aLogger.LogDebug(GetType(), "GetTempFileNameWithAutoDeletion(bool pbCreateEmpty = true) '" + (ltTempPath ?? "") + "' ");
            } catch (Exception e) {
                aLogger.LogException(this, e);
            }

            moTempFileDeletion.AddFileNameToBeDeleted(ltTempPath);
            return ltTempPath;
        }

        public string GetCurrentUserIconDirectory() {
            string ptIconPath = Path.Combine(GetCurrentUserApplicationDataPath(), DIR_EVENT_TYPE_ICON);
            if (!Directory.Exists(ptIconPath)) {
                // CreateDirectory also creates any missing parent folders, such as the per-user
                // application data folder itself.
                Directory.CreateDirectory(ptIconPath);
            }

            return ptIconPath;
        }

        public void OpenUserManual(cLocale poUserLanguage) {
            try {
                // Shell execute opens the PDF with the default viewer. On failure the dialog gets
                // this service as owner, which is not a Window, so the dialog service shows it
                // without an owner.
                Process.Start(new System.Diagnostics.ProcessStartInfo(GetUserManualFilePath(poUserLanguage)) { UseShellExecute = true });
            } catch (Exception) {
                moDialogService.ShowDialog(MylifeTranslationDesigner.GetString("Error"), MylifeTranslationDesigner.GetString("ManualNotOpened"), false, TypeOfMessage.Error, this);
            }
        }

        public string AddCommasIfRequired(string path) {
            // The whole path is wrapped in double quotes when it contains a space, for example
            // C:\My Docs\m.pdf becomes "C:\My Docs\m.pdf".
            if (path.Contains(" ")) {
                return "\"" + path + "\"";
            }

            return path;
        }

        public void OpenUserManualAtMark(cLocale poUserLanguage, eHelpMark peHelpMark) {
            string path = GetUserManualFilePath(poUserLanguage);
            // The argument is the mark argument followed by the path. For an unmapped mark it is a
            // single space followed by the path.
            string commandLineParam = GetGoToMarkCommandLineArgument(peHelpMark) + " " + path;
            try {
                // Each launcher is tried only when the previous one throws. The last attempt opens
                // the PDF itself through the shell with the same arguments, and the error dialog
                // appears only if all three fail.
                Process.Start(new ProcessStartInfo("AcroRd32.exe", commandLineParam) { UseShellExecute = true });
            } catch (Exception) {
                try {
                    Process.Start(new ProcessStartInfo("Acrobat.exe", commandLineParam) { UseShellExecute = true });
                } catch (Exception) {
                    try {
                        Process.Start(new ProcessStartInfo(path, commandLineParam) { UseShellExecute = true });
                    } catch (Exception) {
                        moDialogService.ShowDialog(MylifeTranslationDesigner.GetString("Error"), MylifeTranslationDesigner.GetString("ManualNotOpened"), false, TypeOfMessage.Error, this);
                    }
                }
            }
        }

        public string GetCurrentUserApplicationDataPath() {
            // The folder is under the local application data folder, then Valrolin, then the
            // application name. It is not created here.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Valrolin", cManufacturerConstants.APPLICATION_NAME);
        }
        public string GetApplicationExecutionPath() {
            return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        }

        public string GetLocalApplicationDataPath() {
            return cCommonContants.LOCAL_APPLICATION_DATA_PATH;
        }

        private string GetGoToMarkCommandLineArgument(eHelpMark peHelpMark) {
            string retVal = string.Empty;
            // When the mapping file is missing or has no valid lines, the map stays empty and
            // loading is tried again on every call.
            if (!mhHelpMarkToPDFNamedDestinationMap.Any()) {
                LoadHelpMarkToPdfNamedDestinationMappings();
            }

            if (!mhHelpMarkToPDFNamedDestinationMap.ContainsKey(peHelpMark.GetTranslation())) {
                return retVal;
            }

            retVal = "/A  \"nameddest=" + mhHelpMarkToPDFNamedDestinationMap[peHelpMark.GetTranslation()] + "\"";
            return retVal;
        }

        private void LoadHelpMarkToPdfNamedDestinationMappings() {
            string[] mappings = null;
            try {
                // A read failure is logged and leaves mappings null, so nothing is added.
                mappings = File.ReadAllLines(GetHelpMarkToPdfMarkMappingFile(), Encoding.ASCII);
            } catch (Exception exception) {
                aLogger.LogException(this, exception);
            }

            if (mappings == null) {
                return;
            }

            foreach (var line in mappings) {
                var mapping = line.Split('=');
                // A line must split on '=' into exactly two non-empty parts. "A=b" is added, while
                // "A=b=c" and "=b" are skipped. For a duplicate key the first line wins.
                if (mapping.Length != 2 || string.IsNullOrEmpty(mapping[0]) || string.IsNullOrEmpty(mapping[1]) || mhHelpMarkToPDFNamedDestinationMap.ContainsKey(mapping[0])) {
                    continue;
                }

                mhHelpMarkToPDFNamedDestinationMap.Add(mapping[0], mapping[1]);
            }
        }

        private string GetHelpMarkToPdfMarkMappingFile() {
            var file = Path.Combine(cCommonContants.LOCAL_APPLICATION_DATA_PATH, DIR_DOCS, HELP_MARK_FILE_PATH);
            return file;
        }

        private string GetUserManualFilePath(cLocale poUserLanguage) {
            string userManualFilePath = Path.Combine(cCommonContants.LOCAL_APPLICATION_DATA_PATH, DIR_DOCS, string.Format(MANUAL_FILENAME_PATTERN, poUserLanguage.Name));
            if (File.Exists(userManualFilePath)) {
                return AddCommasIfRequired(userManualFilePath);
            }

            // The en-GB fallback is not checked for existence; if it is also missing, the launch
            // fails and the callers show the error dialog.
            return AddCommasIfRequired(Path.Combine(cCommonContants.LOCAL_APPLICATION_DATA_PATH, DIR_DOCS, string.Format(MANUAL_FILENAME_PATTERN, "en-GB")));
        }

        #region iDispatcherService members

        public void DoEvents() {
            // This pumps the Windows Forms message queue, because the Application alias points to
            // System.Windows.Forms.
            Application.DoEvents();
        }

        public iDialogService GetDialogService() {
            return moDialogService;
        }

        public void InvokeCurrentApplicationDispatcher(int piPriority, Action poAction) {
            // The int is cast to DispatcherPriority, and BeginInvoke queues the action on the UI
            // thread and returns without waiting for it.
            System.Windows.Application.Current.Dispatcher.BeginInvoke((DispatcherPriority) piPriority, poAction);
        }

        public void SetCurrentUserApplicationDataPath(string ptPath) {
            //nothing to set on desktop
        }

        #endregion iDispatcherService members

        public ePlatform GetPlatform() {
            // The platform is read from the persisted application settings.
            return Settings.Default.Platform;
        }
    }
}
