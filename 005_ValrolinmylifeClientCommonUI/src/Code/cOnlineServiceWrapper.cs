/*
 * Checks the server for a newer application build, downloads its installer to the temp folder with
 * progress feedback, runs it and shuts the application down. It also invites patients to an online
 * account, syncs distributors and starts background tasks for patient-list sync and language pack
 * downloads. In the update flow, CheckForUpdateAsync returns a JSON string, which is turned into
 * an update DTO and stored in moUpdateDTO. That stored DTO names the downloaded file, so it must
 * be set before DownloadUpdate. moProgress is created in DownloadUpdate and then used by the
 * WebClient callbacks. Each background starter creates a task and hooks an application Exit
 * handler that cancels and waits for it; the task removes that handler through the Dispatcher when
 * it finishes.
 */
using GalaSoft.MvvmLight;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Valrolin.mylife.Data.Entities;

namespace Valrolin.mylife.Client.CommonUI.Code
{
    public class cOnlineServiceWrapper
    {
        /// <summary>
        /// Passed as the auth token to both CheckForUpdateAsync and SyncDistributors.
        /// </summary>
        private const string FAKE_AUTH_TOKEN = "XYZ";
        private Client.Services.IExecutionContext moExecutionContext;
        private Client.Services.IOnlineService moOnlineService;
        private Data.DataSource.IOnlineDataSource moOnlineDataSource;
        private Client.Services.iMessageService moMessageService;
        /// <summary>
        /// Holds the most recently deserialized update description. GetFileNameFromUpdateObject
        /// reads its InstallURL, so both search methods store it before they can reach
        /// DownloadUpdate.
        /// </summary>
        private Data.EntitiesWS.cApplicationUpdateDTO moUpdateDTO;
        private Client.Services.iApplicationService moApplicationService;
        /// <summary>
        /// Assigned in DownloadUpdate and used by both download callbacks; starting another
        /// download replaces it.
        /// </summary>
        private Client.Services.iProgressIndicator moProgress;
        private Data.DataSource.iDistributorDataSource moDistributorDataSource;

        public cOnlineServiceWrapper(Client.Services.IExecutionContext poExecutionContext, Client.Services.iDataSources poDataSource, Client.Services.cDateTimeService poDateTimeService, Client.Services.iMessageService poMessage, Client.Services.iApplicationService poApplicationService, Client.Services.IOnlineService poOnlineService)
        {
            moExecutionContext = poExecutionContext;
            moOnlineService = poOnlineService;
            moOnlineDataSource = poDataSource.GetOnlineDataSource(poDateTimeService);
            moMessageService = poMessage;
            moApplicationService = poApplicationService;
            moDistributorDataSource = poDataSource.GetDistributorDataSource();
        }

        public Data.DataSource.IOnlineDataSource DataSources => moOnlineDataSource;
        public Client.Services.IOnlineService OnlineService => moOnlineService;
        public Data.DataSource.iDistributorDataSource DistributorDataSource => moDistributorDataSource;
        /// <summary>
        /// async void, so callers cannot await it. Failures in the server call or in
        /// deserialization are logged and end the method without a message. Unlike SearchForUpdate,
        /// it tells the user when there is no update and does not skip versions the user chose to
        /// ignore.
        /// </summary>
        public async void SearchForUpdateBtn()
        {
            String ltReturnCode;
            Data.EntitiesWS.cApplicationUpdateDTO loReturnObject = null;
            String ltVersion = GetAppVersionLong();
            String ltLanguage = moExecutionContext.LanguageService.CurrentLanguage.Name;

            try
            {
                ltReturnCode = await DataSources.CheckForUpdateAsync(FAKE_AUTH_TOKEN, moApplicationService.GetPlatform(), ltVersion, ltLanguage);
            }
            catch (Exception ex)
            {
                Core.Logging.aLogger.LogException(this, ex);
                return;
            }

            // A blank response means the server has no update for this platform, version and
            // language.
            if (String.IsNullOrWhiteSpace(ltReturnCode))
            {
                moMessageService.DisplayMessage(Core.AppLanguage.MylifeTranslationDesigner.GetString("Update"), Core.AppLanguage.MylifeTranslationDesigner.GetString("NoUpdateAvailable"), Client.Services.TypeOfMessage.Information, false);
                Core.Logging.aLogger.LogInfo(this, "No Update available");
                return;
            }

            try
            {
                loReturnObject = ltReturnCode.JsonDeserialize<Data.EntitiesWS.cApplicationUpdateDTO>();
                moUpdateDTO = loReturnObject;
            }
            catch (Exception ex)
            {
                Core.Logging.aLogger.LogException(this, ex);
                return;
            }

            // Only a server version strictly greater than the running entry assembly's version
            // leads to a prompt.
            if (IsNewVersionAvailable(loReturnObject.Version))
            {
                Core.Logging.aLogger.LogInfo(this, "Update available. Version: " + loReturnObject.Version + Environment.NewLine + "Severity level: " + loReturnObject.Severity);
                // The message service asks the user; true starts the download, false only logs the
                // cancellation.
                if (moMessageService.UpdateAvailable(loReturnObject, moExecutionContext))
                {
                    // Returns once the download has started; the rest happens in
                    // webClient_DownloadFileCompleted.
                    DownloadUpdate(loReturnObject);
                }
                else
                {
                    Core.Logging.aLogger.LogInfo(this, "Update: Download canceled");
                }
            }
        }

        /// <summary>
        /// Silent variant that never shows a "no update" message and skips versions listed in the
        /// user's IgnoredVersions. It returns true only when the user accepted and a download was
        /// started. It returns false on errors, on no update, on an ignored version and on cancel.
        /// </summary>
        public async Task<bool> SearchForUpdate()
        {
            String ltReturnCode;
            Data.EntitiesWS.cApplicationUpdateDTO loReturnObject = null;
            String ltVersion = GetAppVersionLong();
            String ltLanguage = moExecutionContext.LanguageService.CurrentLanguage.Name;

            try
            {
                ltReturnCode = await DataSources.CheckForUpdateAsync(FAKE_AUTH_TOKEN, moApplicationService.GetPlatform(), ltVersion, ltLanguage);
            }
            catch (Exception ex)
            {
                Core.Logging.aLogger.LogException(this, ex);
                return false;
            }

            if (String.IsNullOrWhiteSpace(ltReturnCode))
            {
                Core.Logging.aLogger.LogInfo(this, "No Update available");
                return false;
            }

            try
            {
                loReturnObject = ltReturnCode.JsonDeserialize<Data.EntitiesWS.cApplicationUpdateDTO>();
                moUpdateDTO = loReturnObject;
            }
            catch (Exception ex)
            {
                Core.Logging.aLogger.LogException(this, ex);
                return false;
            }

            if (IsNewVersionAvailable(loReturnObject.Version))
            {
                Core.Logging.aLogger.LogInfo(this, "Update available. Version: " + loReturnObject.Version + Environment.NewLine + "Severity level: " + loReturnObject.Severity);
                bool lbIsIgnoredByUser = false;
                // Null IgnoredVersions is treated as an empty list, so nothing is ignored.
                if (moExecutionContext.GetUserPreferences().IgnoredVersions != null)
                {
                    foreach (var version in moExecutionContext.GetUserPreferences().IgnoredVersions)
                    {
                        // The loop does not stop at the first match; any match sets the flag, so
                        // the result is the same.
                        if (version.Equals(loReturnObject.Version))
                        {
                            lbIsIgnoredByUser = true;
                        }
                    }
                }

                if (lbIsIgnoredByUser)
                {
                    Core.Logging.aLogger.LogInfo(this, "Update: Version is Ignored by User");
                    return false;
                }
                if (moMessageService.UpdateAvailable(loReturnObject, moExecutionContext))
                {
                    DownloadUpdate(loReturnObject);
                    // True means the download was started, not that it finished or installed.
                    return true;
                }
                else
                {
                    Core.Logging.aLogger.LogInfo(this, "Update: Download canceled");
                }
            }
            return false;
        }

        /// <summary>
        /// The file keeps the last segment of the install URL and goes into the user's temp folder.
        /// The full local path is passed as the userState argument, so the completion handler can
        /// run or delete that same file.
        /// </summary>
        private void DownloadUpdate(Data.EntitiesWS.cApplicationUpdateDTO poReturnObject)
        {
            var loWebClient = new System.Net.WebClient();
            // The name comes from moUpdateDTO, not from the parameter; both search methods set
            // moUpdateDTO to this same object before calling here.
            var lcFileToDownload = System.IO.Path.Combine(System.IO.Path.GetTempPath(), GetFileNameFromUpdateObject());

            // The indicator is fetched before the download starts, so the progress callback finds
            // it set.
            moProgress = moMessageService.GetProgressIndicator();
            loWebClient.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(webClient_DownloadFileCompleted);
            loWebClient.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(webClient_DownloadProgressChanged);
            // DownloadFileAsync returns at once; progress and completion arrive through the two
            // handlers attached above.
            loWebClient.DownloadFileAsync(poReturnObject.InstallURL, lcFileToDownload, lcFileToDownload);
        }

        private void webClient_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            moProgress.Update(e);
        }

        private void webClient_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // On a failed download the error is logged and shown, and the progress indicator is
            // closed.
            if (e.Error != null)
            {
                Core.Logging.aLogger.LogException(this, e.Error);
                moMessageService.DisplayException(e.Error, true);
                moProgress.Close();
                return;
            }

            // The restart notice is shown before the installer is started and the application
            // shuts down.
            moMessageService.DisplayMessage(Core.AppLanguage.MylifeTranslationDesigner.GetString("RestartRequired"), Core.AppLanguage.MylifeTranslationDesigner.GetString("RestartApplication"), Client.Services.TypeOfMessage.Information, false);

            try
            {
                // UserState is the full local path that DownloadUpdate passed in.
                System.Diagnostics.Process.Start(e.UserState.ToString());      //opens the new File
                System.Windows.Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                Core.Logging.aLogger.LogException(this, ex);
                moMessageService.DisplayException(ex, true);
                moProgress.Close();

                try
                {
                    System.IO.File.Delete(e.UserState.ToString());
                }
                catch (Exception ex2)
                {
                    Core.Logging.aLogger.LogException(this, ex2);
                }

                return;
            }
        }

        /// <summary>
        /// The names are read up front so that all three messages can include them. A false result
        /// shows the common error text. An exception shows the specific text, which also receives
        /// the exception message as a third format argument.
        /// </summary>
        public async Task InvitePatientToOnlineAccount(Client.Entities.cPatient poPatient)
        {
            String ltFirstName = poPatient.FirstName;
            String ltLastName = poPatient.LastName;

            try
            {
                if (await moOnlineService.InvitePatient(poPatient))
                {
                    moMessageService.DisplayMessageDispatched(Core.AppLanguage.MylifeTranslationDesigner.GetString("Information"), String.Format(Core.AppLanguage.MylifeTranslationDesigner.GetString("InvitePatientOK"), ltFirstName, ltLastName), Client.Services.TypeOfMessage.Information, false, false);
                }
                else
                {
                    moMessageService.DisplayMessageDispatched(Core.AppLanguage.MylifeTranslationDesigner.GetString("Error"), String.Format(Core.AppLanguage.MylifeTranslationDesigner.GetString("Error_InvitePatient_Common"), ltFirstName, ltLastName), Client.Services.TypeOfMessage.Error, false, false);
                }
            }
            catch (Exception ex)
            {
                Core.Logging.aLogger.LogException(this, ex);
                moMessageService.DisplayMessageDispatched(Core.AppLanguage.MylifeTranslationDesigner.GetString("Error"), String.Format(Core.AppLanguage.MylifeTranslationDesigner.GetString("Error_InvitePatient_Specific"), ltFirstName, ltLastName, ex.Message), Client.Services.TypeOfMessage.Error, false, false);
            }
        }

        public async Task<bool> SyncDistributors(Client.Services.IExecutionContext poExecutionContext)
        {
            // The data source result is returned unchanged; true or false comes straight from
            // SyncDistributors.
            bool synced = await moOnlineDataSource.SyncDistributors(FAKE_AUTH_TOKEN);

            return synced;
        }

        public static string GetAppVersionLong()
        {
            return Client.Services.cOnlineService.GetAppVersionLong();
        }

        public static Boolean IsNewVersionAvailable(String ptVersionFromServer)
        {
            if (String.IsNullOrWhiteSpace(ptVersionFromServer))
            {
                return false;
            }

            // The Version constructor throws on strings that are not of the form
            // major.minor[.build[.revision]].
            var ltVersionFromServer = new Version(ptVersionFromServer);
            var ltVersionLocal = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;

            if (ltVersionFromServer.CompareTo(ltVersionLocal) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private String GetFileNameFromUpdateObject()
        {
            return moUpdateDTO.InstallURL
                                .ToString()
                                .TrimEnd('/')
                                .Split('/')
                                .Last();
        }

        /// <summary>
        /// Runs SyncPatientList on a new task, passing the three callbacks through unchanged. On
        /// application exit the token is cancelled and the Exit handler blocks until the task ends.
        /// When the task ends by itself, it removes that handler on the UI thread.
        /// </summary>
        public static Task StartSyncPatientList(Client.Services.IOnlineService poOnlineService, Action<Guid> poOnPatientAdded, Action<Guid> poOnPatientDeleted, Action poOnPatientDataSharingFinished)
        {
            var loCancelSource = new System.Threading.CancellationTokenSource();

            var loCurrentApplication = System.Windows.Application.Current;
            // Declared before the task so the task body can capture it. It is assigned before
            // Start, so the body sees the real handler.
            System.Windows.ExitEventHandler loOnAppExit = null;

            var loSyncPatientListTask = new Task(() =>
            {
                // Receives the cancellation token that the Exit handler cancels.
                poOnlineService.SyncPatientList(loCancelSource.Token, poOnPatientAdded, poOnPatientDeleted, poOnPatientDataSharingFinished);

                loCurrentApplication.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Removal goes through Dispatcher.BeginInvoke because the task runs off the UI
                    // thread, where the Application object lives.
                    loCurrentApplication.Exit -= loOnAppExit;
                }));
            });

            loOnAppExit = (loObj, loEA) =>
            {
                loCancelSource.Cancel();
                // Waiting here holds up the Exit event until the sync has stopped.
                loSyncPatientListTask.Wait();
            };
            loCurrentApplication.Exit += loOnAppExit;

            // The task is started only after the Exit handler is attached.
            loSyncPatientListTask.Start();
            return loSyncPatientListTask;
        }

        /// <summary>
        /// Same start, exit-wait and unhook pattern as StartSyncPatientList, here around
        /// getOnlinePatientListInformation.
        /// </summary>
        public static Task StartGetOnlinePatientListInformation(Client.Services.IOnlineService poOnlineService)
        {
            var loCancelSource = new System.Threading.CancellationTokenSource();

            var loCurrentApplication = System.Windows.Application.Current;
            System.Windows.ExitEventHandler loOnAppExit = null;

            var loSyncPatientListTask = new Task(() =>
            {
                poOnlineService.getOnlinePatientListInformation();

                loCurrentApplication.Dispatcher.BeginInvoke(new Action(() =>
                {
                    loCurrentApplication.Exit -= loOnAppExit;
                }));
            });

            loOnAppExit = (loObj, loEA) =>
            {
                loCancelSource.Cancel();
                loSyncPatientListTask.Wait();
            };
            loCurrentApplication.Exit += loOnAppExit;

            loSyncPatientListTask.Start();
            return loSyncPatientListTask;
        }

        /// <summary>
        /// Instance method because it needs the execution context, the data source and the
        /// application service. The data source is asked for language packs relative to the stored
        /// LastLanguageUpdate. Each pack's zip is downloaded and written to the local application
        /// data folder. Any exception ends the remaining downloads and is only logged.
        /// </summary>
        public Task StartCheckForLanguageUpdate()
        {
            var loCancelSource = new System.Threading.CancellationTokenSource();

            var loCurrentApplication = System.Windows.Application.Current;
            System.Windows.ExitEventHandler loOnAppExit = null;

            var loCheckForLanguageUpdate = new Task(() =>
            {
                try
                {
                    Client.Entities.cGlobalPreferences loGlobalPreferences = moExecutionContext.GetGlobalPreferences();

                    String ltVersion = GetAppVersionLong();
                    // A null result means there is nothing to download.
                    var loLanguagePacks = moOnlineDataSource.CheckForLanguageUpdates(moApplicationService.GetPlatform(), ltVersion, loGlobalPreferences.LastLanguageUpdate);

                    if (loLanguagePacks != null)
                    {
                        foreach (var loLanguagePack in loLanguagePacks)
                        {

                            var loWebClient = new System.Net.WebClient();
                            byte[] loZipFile = loWebClient.DownloadData(new Uri(loLanguagePack.ResourceUrl));
                            String lcFilename = Core.AppLanguage.cLanguageService.LANG_PACK_ZIP_FILE_PATTERN;
                            // The file name pattern is formatted with the app version, the pack's
                            // language and today's date as yyyyMMdd, in that order. A second
                            // download on the same day for the same language overwrites the file.
                            System.IO.File.WriteAllBytes(System.IO.Path.Combine(Core.Common.cCommonContants.LOCAL_APPLICATION_DATA_PATH, String.Format(lcFilename, ltVersion, loLanguagePack.Language, DateTime.Now.ToString("yyyyMMdd"))), loZipFile);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Core.Logging.aLogger.LogException(this, ex);
                }

                // Runs after the try and catch, so the Exit handler is removed whether or not the
                // update succeeded.
                loCurrentApplication.Dispatcher.BeginInvoke(new Action(() =>
                {
                    loCurrentApplication.Exit -= loOnAppExit;
                }));
            }
            );

            loOnAppExit = (loObj, loEA) =>
            {
                loCancelSource.Cancel();
                loCheckForLanguageUpdate.Wait();
            };
            loCurrentApplication.Exit += loOnAppExit;

            loCheckForLanguageUpdate.Start();
            return loCheckForLanguageUpdate;
        }
    }
}
