/*
 * Backs the About Software page, which shows the app version, either a CE logo or a reference
 * number depending on the region, and the distributors for the user's installation country. It
 * also sends support data. OnViewLoaded fills the version and reference number, then reloads the
 * distributor list through RefreshData. The support command gathers system info, a
 * settings*.mylife file and a trimmed, zipped copy of mylife.log from the local app data folder,
 * then uploads them. If that throws and the user agrees, CreateSupportZip saves similar data as a
 * zip in a folder the user picks instead, and both paths delete their temporary files in finally
 * blocks.
 */
using GalaSoft.MvvmLight.Command;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.Data.DataSource;
using Valrolin.mylife.Data.Entities;
using Valrolin.mylife.Data.ZipFileAccess.Zip.Lock;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Windows.Forms;
using Valrolin.mylife.Core.ToggleSwitch;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Pages
{
    public class cAboutSoftwarePage : cPageViewModelBase
    {
        /// <summary>
        /// Stops SendSupportAction from starting again while an upload is awaited; it is set inside
        /// the try and cleared in its finally.
        /// </summary>
        private bool mbSupportRunning;
        private bool mbIsDistributorsListEmpty;
        private ObservableCollection<cValrolinDistributorDTO> moDistributorsList;
        private readonly IExecutionContext moExecutionContext;
        private readonly IOnlineService moOnlineService;
        private string mtVersionNumber;
        private string mtRefNumber;
        private iDistributorDataSource moDistributionDataSource;
        private IOnlineDataSource moOnlineDataSource;
        private IUserDataSource moUserDataSource;
        private static string APP_DATA_PATH = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        private static string ADDITIONAL_PATH = "Valrolin\\mylife";
        /// <summary>
        /// The app's folder under LocalApplicationData; settings files, mylife.log and every
        /// temporary support file and folder sit directly under it.
        /// </summary>
        private static string MYLIFE_IN_APP_DATA = Path.Combine(APP_DATA_PATH, ADDITIONAL_PATH);
        private iApplicationService moApplicationService;
        private cOnlineServiceWrapper moOnlineServiceWrapper;
        /// <summary>
        /// Reused by CreateSupportZip so the user can choose where the fallback zip is saved; the
        /// new-folder button is turned off.
        /// </summary>
        private FolderBrowserDialog moFolderBrowserDialog;
        private iMessageService moMessageService;
        private bool mbShowCeLogo;
        private bool mbShowRefNumber;

        public cAboutSoftwarePage(
            IOnlineService pOnlineService,
            IExecutionContext pExecutionContext,
            cLanguageService poLanguage,
            iFormatting poFormatting,
            iDataSources poDataSources,
            cOnlineServiceWrapper poOnlineServiceWrapper,
            iApplicationService poApplicationService,
            iMessageService poMessageService,
            iUIPatientService poUIPatientService,
            iUIFilterSelectorService poFilterSelectorService,
            cDateTimeService poDateTimeService)
            : base(poLanguage, poFormatting, poUIPatientService, poFilterSelectorService)
        {
            this.moOnlineServiceWrapper = poOnlineServiceWrapper;
            this.moOnlineService = pOnlineService;
            this.moExecutionContext = pExecutionContext;
            this.moDistributorsList = new ObservableCollection<cValrolinDistributorDTO>();
            // The data sources are fetched once here and reused for every refresh and upload.
            this.moDistributionDataSource = poDataSources.GetDistributorDataSource();
            this.moOnlineDataSource = poDataSources.GetOnlineDataSource(poDateTimeService);
            this.moUserDataSource = poDataSources.GetUserDataSource();

            // Both commands can always execute; SendSupportAction handles repeat clicks itself
            // through mbSupportRunning.
            this.UpdateCommand = new RelayCommand(UpdateAction, () => { return true; });
            this.SendSupportCommand = new RelayCommand(SendSupportAction, () => { return true; });
            this.moFolderBrowserDialog = new FolderBrowserDialog();
            moFolderBrowserDialog.Description = "Select the directory that you want to use for saving.";
            moFolderBrowserDialog.ShowNewFolderButton = false;
            this.moApplicationService = poApplicationService;
            this.moMessageService = poMessageService;

            // Exactly one of the two flags ends up true: EU shows the CE logo and hides the
            // reference number, and every other region does the reverse. The fields are set
            // directly, so no change notification is raised at construction.
            if (cToggleSwitchService.Instance.Region != eRegions.EU)
            {
                this.mbShowCeLogo = false;
                this.mbShowRefNumber = true;
            }
            else
            {
                this.mbShowCeLogo = true;
                this.mbShowRefNumber = false;
            }
        }

        public RelayCommand UpdateCommand { get; set; }

        public RelayCommand SendSupportCommand { get; set; }

        #region Properties

        public ObservableCollection<cValrolinDistributorDTO> DistributorsList
        {
            get
            {
                return moDistributorsList;
            }

            set
            {
                this.Set(() => this.DistributorsList, ref moDistributorsList, value);
            }
        }

        public bool ShowCeLogo
        {
            get
            {
                return this.mbShowCeLogo;
            }

            set
            {
                this.Set(() => this.ShowCeLogo, ref this.mbShowCeLogo, value);
            }
        }

        public bool ShowRefNumber
        {
            get
            {
                return this.mbShowRefNumber;
            }

            set
            {
                this.Set(() => this.ShowRefNumber, ref this.mbShowRefNumber, value);
            }
        }

        /// <summary>
        /// Set by RefreshData; true when the lookup for the installation country returned no
        /// distributors.
        /// </summary>
        public bool IsDistributorsListEmpty
        {
            get
            {
                return this.mbIsDistributorsListEmpty;
            }

            set
            {
                this.Set(() => this.IsDistributorsListEmpty, ref this.mbIsDistributorsListEmpty, value);
            }
        }

        /// <summary>
        /// Filled by OnViewLoaded; GatherSystemInfo reports it as AppVersion, so that value is null
        /// until the page has been loaded once.
        /// </summary>
        public string VersionNumber
        {
            get
            {
                return this.mtVersionNumber;
            }

            set
            {
                this.Set(() => this.VersionNumber, ref this.mtVersionNumber, value);
            }
        }

        public string RefNumber
        {
            get
            {
                return this.mtRefNumber;
            }

            set
            {
                this.Set(() => this.RefNumber, ref this.mtRefNumber, value);
            }
        }
        #endregion

        public override string GetPageName()
        {
            return MylifeTranslationDesigner.GetString("AboutSoftware");
        }

        private void UpdateAction()
        {
            this.moOnlineServiceWrapper.SearchForUpdateBtn();
        }

        protected override bool GetFilterHeaderSectionAvailable()
        {
            return false;
        }

        /// <summary> read file content and return at most the last 10,000,000 bytes </summary>
        private byte[] ReadLastTenMB(string ptPath)
        {
            byte[] loReturn;
            byte[] loContent = File.ReadAllBytes(ptPath);
            byte[] loLastTenMB = new byte[10000000];
            {
                // For a 12,000,000-byte file the loop starts at index 2,000,000 and copies the
                // final 10,000,000 bytes into the buffer; a file of 10,000,000 bytes or fewer is
                // returned exactly as read.
                if (loContent.Length > 10000000)
                {
                    int count = 0;
                    for (int i = (loContent.Length - 10000000); i < loContent.Length; i++)
                    {
                        loLastTenMB[count] = loContent[i];
                        count++;
                    }
                    loReturn = loLastTenMB;
                }
                else
                {
                    loReturn = loContent;
                }
                return loReturn;
            }
        }

        /// <summary>
        /// A command handler, so no caller can observe its exceptions and it catches them itself.
        /// It asks for confirmation, builds a Log work folder, collects the data and uploads it,
        /// then shows the returned ID or offers the offline zip.
        /// </summary>
        private async void SendSupportAction()
        {
            DirectoryInfo loDirectory;

            // A second click while the upload is still awaited returns here without doing
            // anything.
            if (this.mbSupportRunning)
                return;

            cUserPreferences loUserPrefs = this.moExecutionContext.GetUserPreferences();

            if (!this.moMessageService.SupportDialog(loUserPrefs.InstallationCountryName))
                return;

            // Created before the try so the finally can always delete it; CreateDirectory returns
            // the existing folder if one is already there.
            loDirectory = Directory.CreateDirectory(Path.Combine(MYLIFE_IN_APP_DATA, "Log"));

            try
            {
                List<KeyValuePair<string, string>> loSystemInfo;
                byte[] loSettingsFile = null;
                byte[] loSupInfoFile = null;
                string searchPattern = "settings*.mylife";

                this.mbSupportRunning = true;

                loSystemInfo = GatherSystemInfo();

                // Each matching file is read, but when several match only the bytes of the last
                // one enumerated are kept.
                foreach (string foundFile in Directory.GetFiles(MYLIFE_IN_APP_DATA, searchPattern))
                {
                    loSettingsFile = File.ReadAllBytes(foundFile);
                }

                if (File.Exists(Path.Combine(MYLIFE_IN_APP_DATA, "mylife.log")))
                {
                    File.Copy(Path.Combine(MYLIFE_IN_APP_DATA, "mylife.log"), Path.Combine(MYLIFE_IN_APP_DATA, "Log", "mylife.log"), true);  // copy first because the original log file is locked.
                    // Trims the copy down to its last 10,000,000 bytes.
                    loSupInfoFile = ReadLastTenMB(Path.Combine(MYLIFE_IN_APP_DATA, "Log", "mylife.log"));
                    // Deleted before rewriting because File.OpenWrite does not truncate; without
                    // this step a trimmed buffer shorter than the copy would leave the copy's old
                    // tail after it.
                    File.Delete(Path.Combine(MYLIFE_IN_APP_DATA, "Log", "mylife.log"));
                    using (Stream stream = File.OpenWrite(Path.Combine(MYLIFE_IN_APP_DATA, "Log", "mylife.log")))
                    {
                        stream.Write(loSupInfoFile, 0, loSupInfoFile.Length);
                    }
                    // The zip is written next to the Log folder, not inside it, so it does not try
                    // to include itself; loSupInfoFile is then replaced by the zip's bytes.
                    ZipFile.CreateFromDirectory(Path.Combine(MYLIFE_IN_APP_DATA, "Log"), Path.Combine(MYLIFE_IN_APP_DATA, "Logfile.zip"));
                    loSupInfoFile = File.ReadAllBytes(Path.Combine(MYLIFE_IN_APP_DATA, "Logfile.zip"));
                }

                // A missing settings file or log is sent as a one-byte array rather than null.
                if (loSettingsFile == null)
                    loSettingsFile = new byte[1];

                if (loSupInfoFile == null)
                    loSupInfoFile = new byte[1];

                // Awaits the upload; the returned ID is inserted into the localized SupportMessage
                // text.
                string tSupTicketID = await this.moOnlineDataSource.SendSupportDetails(loSupInfoFile, loSettingsFile, loSystemInfo, (int)this.moApplicationService.GetPlatform(), loUserPrefs.InstallationCountryName);

                this.moMessageService.DisplayMessage(MylifeTranslationDesigner.GetString("SupportTicket"), string.Format(MylifeTranslationDesigner.GetString("SupportMessage"), tSupTicketID), TypeOfMessage.Information, false);
            }
            catch (Exception loEx)
            {
                aLogger.LogException(this, loEx);

                // The local zip is offered only if the user confirms; the Log work folder still
                // exists at this point because the finally has not run yet.
                if (this.moMessageService.SupportFailedDialog())
                {
                    this.CreateSupportZip();
                }
            }
            finally
            {
                // Runs after both success and failure. File.Delete does not throw when Logfile.zip
                // was never created, and Delete(true) removes the Log folder together with its
                // contents.
                this.mbSupportRunning = false;
                File.Delete(Path.Combine(MYLIFE_IN_APP_DATA, "Logfile.zip"));
                loDirectory.Delete(true);
            }
        }

        /// <summary>
        /// Example with two screens: WindowsVersion, QuantityScreens "2", "Screen 1 Res", "Screen 2
        /// Res", AppVersion and NetworkState, in that order; each screen value is the Bounds
        /// rectangle as text.
        /// </summary>
        public List<KeyValuePair<string, string>> GatherSystemInfo()
        {
            List<KeyValuePair<string, string>> loInfo = new List<KeyValuePair<string, string>>();
            Version loOsVersion = Environment.OSVersion.Version;
            loInfo.Add(new KeyValuePair<string, string>("WindowsVersion", loOsVersion.ToString()));

            // Screen.AllScreens is read twice; the count from the first read bounds the loop over
            // the list built from the second.
            var loScreens = Screen.AllScreens;
            var loScreenCount = loScreens.Count();
            List<Screen> loScreenList = Screen.AllScreens.ToList();
            loInfo.Add(new KeyValuePair<string, string>("QuantityScreens", loScreenCount.ToString()));
            for (int i = 0; i < loScreenCount; i++)
            {
                loInfo.Add(new KeyValuePair<string, string>($"Screen {i + 1} Res", loScreenList[i].Bounds.ToString()));
            }

            loInfo.Add(new KeyValuePair<string, string>("AppVersion", this.VersionNumber));

            var loNetworkState = NetworkInterface.GetIsNetworkAvailable();
            loInfo.Add(new KeyValuePair<string, string>("NetworkState", loNetworkState.ToString()));
            return loInfo;
        }

        /// <summary>
        /// Copies the stream from its current position to its end and returns the bytes as a new
        /// array.
        /// </summary>
        public static byte[] ReadFully(Stream input)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                input.CopyTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Builds the offline fallback. It writes SystemInfo.txt, copies it, the settings files and
        /// mylife.log into a Support folder, and zips that folder into a location the user picks.
        /// The temporary files are deleted afterwards whatever the outcome.
        /// </summary>
        public void CreateSupportZip()
        {
            List<KeyValuePair<string, string>> loInfo = GatherSystemInfo();

            // Writes one "Key:Value" line per entry, for example "QuantityScreens:2". The file
            // goes in the app data root outside the try, so a failure here is not caught by this
            // method.
            using (StreamWriter infoTxt = File.CreateText(Path.Combine(MYLIFE_IN_APP_DATA, "SystemInfo.txt")))
            {
                foreach (var info in loInfo)
                {
                    infoTxt.WriteLine(info.Key + ":" + info.Value);
                }
            }

            var loDirectory = Directory.CreateDirectory(Path.Combine(MYLIFE_IN_APP_DATA, "Support"));
            try
            {
                string searchPattern = "settings*.mylife";

                foreach (string foundFile in Directory.GetFiles(MYLIFE_IN_APP_DATA, searchPattern))
                {
                    // Each settings file is copied while holding its own cGlobalLock on the app
                    // data folder.
                    using (cGlobalLock loGlobalLock = new cGlobalLock(MYLIFE_IN_APP_DATA))
                    {
                        File.Copy(foundFile, Path.Combine(Path.Combine(MYLIFE_IN_APP_DATA, "Support"), Path.GetFileName(foundFile)), true);
                    }
                }

                // If mylife.log does not exist this throws; the catch logs it and no zip is
                // produced.
                File.Copy(Path.Combine(MYLIFE_IN_APP_DATA, "mylife.log"), Path.Combine(MYLIFE_IN_APP_DATA, "Support", "mylife.log"), true);
                File.Copy(Path.Combine(MYLIFE_IN_APP_DATA, "SystemInfo.txt"), Path.Combine(MYLIFE_IN_APP_DATA, "Support", "SystemInfo.txt"), true);

                // Cancelling the dialog skips the zip, but the cleanup in finally still runs.
                if (moFolderBrowserDialog.ShowDialog() == DialogResult.OK)
                {
                    string tPath = moFolderBrowserDialog.SelectedPath;
                    // The file name carries the current day, month and two-digit year, so a second
                    // zip saved to the same folder on the same day makes CreateFromDirectory
                    // throw, and the exception is logged.
                    ZipFile.CreateFromDirectory(Path.Combine(MYLIFE_IN_APP_DATA, "Support"), Path.Combine(tPath, "Mylife_Support_" + string.Format("{0:dd_MM_yy}", DateTime.Now) + ".zip"));
                }
            }
            catch (Exception loEx)
            {
                aLogger.LogException(this, loEx);
            }
            finally
            {
                // Removes the temporary SystemInfo.txt and the whole Support folder, including the
                // copies made above.
                File.Delete(Path.Combine(MYLIFE_IN_APP_DATA, "SystemInfo.txt"));
                loDirectory.Delete(true);
            }
        }

        #region IViewModels

        public override eHelpMark HelpMark => eHelpMark.AboutSoftwarePage;

        protected override void OnViewLoaded()
        {
            if (!IsCurrentPage)
                return;

            System.Version loVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
            VersionNumber = loVersion.Major.ToString() + "." + loVersion.Minor.ToString() + "." + loVersion.Build.ToString();
            RefNumber = "7613117025724";
            RefreshData();
        }

        private void RefreshData()
        {
            // The list is cleared and refilled in place rather than replaced, so bindings to this
            // same collection instance see the change.
            moDistributorsList.Clear();

            cUserPreferences prefs = moExecutionContext.GetUserPreferences();
            var result = moDistributionDataSource.GetValrolinDistributors(prefs.InstallationCountryName);
            foreach (var item in result)
            {
                // Each text field is trimmed only when it has non-whitespace content; null or
                // blank fields are left as they are.
                if (!String.IsNullOrWhiteSpace(item.Address))
                {
                    item.Address = item.Address.Trim();
                }
                if (!String.IsNullOrWhiteSpace(item.Contact))
                {
                    item.Contact = item.Contact.Trim();
                }
                if (!String.IsNullOrWhiteSpace(item.Country))
                {
                    item.Country = item.Country.Trim();
                }
                if (!String.IsNullOrWhiteSpace(item.Email1))
                {
                    item.Email1 = item.Email1.Trim();
                }
                if (!String.IsNullOrWhiteSpace(item.Email2))
                {
                    item.Email2 = item.Email2.Trim();
                }
                if (!String.IsNullOrWhiteSpace(item.Fax))
                {
                    item.Fax = item.Fax.Trim();
                }
                if (!String.IsNullOrWhiteSpace(item.Name1))
                {
                    item.Name1 = item.Name1.Trim();
                }
                if (!String.IsNullOrWhiteSpace(item.Name2))
                {
                    item.Name2 = item.Name2.Trim();
                }
                if (!String.IsNullOrWhiteSpace(item.Phone1))
                {
                    item.Phone1 = item.Phone1.Trim();
                }
                if (!String.IsNullOrWhiteSpace(item.Phone2))
                {
                    item.Phone2 = item.Phone2.Trim();
                }

                moDistributorsList.Add(item);
            }

            // True only when no distributor was added above.
            IsDistributorsListEmpty = moDistributorsList.Any() ? false : true;
        }

        public string GetCurrentCountryName()
        {
            cUserPreferences prefs = moExecutionContext.GetUserPreferences();
            return prefs.InstallationCountryName;
        }

        #endregion
    }
}
