/*
 * Builds the desktop client's execution context: it holds the data sources and preference
 * factories, and is the path by which user and global preferences are read and saved. The
 * constructor does start-up in a fixed order. It first unpacks any downloaded language packs, then
 * writes default user settings (possibly through the setup wizard), then writes default global
 * settings, and finally switches the UI to the stored user language. Saving user preferences
 * checks them against the stored patients, saves them, changes locale if needed, and raises
 * UserPreferencesChanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using NodaTime;
using NodaTime.TimeZones;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Services.EntityFactories;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.AppLanguage.Language;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Exceptions;
using Valrolin.mylife.Core.Logging;
using Valrolin.mylife.Core.ToggleSwitch;
using Valrolin.mylife.Data.DataSource;
using Valrolin.mylife.Data.Entities;

namespace Valrolin.mylife.Client.DesktopUI.Code
{
    public class cDesktopExecutionContextService : IExecutionContext
    {
        private BclDateTimeZone moExecutionContextDateTimeZone;
        private readonly cLanguageService moLanguageService;
        private readonly IUserDataSource moUserDataSource;
        private readonly IGlobalDataSource moGlobalDataSource;
        private readonly IPatientDataSource moPatientDataSource;
        private readonly cUserPreferencesFactory moUserPreferencesFactory;
        private readonly cGlobalPreferencesFactory moGlobalPreferencesFactory;
        private readonly cDesktopUserLoginService moDesktopUserLoginService;
        private readonly iDistributorDataSource moDistributorDataSource;
        private iMessageService moMessageService;


        public cDesktopExecutionContextService(
            cLanguageService poLanguageService,
           iDataSources poDataSources,
           cUserPreferencesFactory poUserPreferencesFactory,
            cGlobalPreferencesFactory poGlobalPreferencesFactory,
            cDesktopUserLoginService poDesktopUserLoginService,
            iMessageService poMessageService)
        {
            moMessageService = poMessageService;
            moLanguageService = poLanguageService;
            moDistributorDataSource = poDataSources.GetDistributorDataSource();
            moUserDataSource = poDataSources.GetUserDataSource();
            moGlobalDataSource = poDataSources.GetGlobalDataSource();
            moGlobalPreferencesFactory = poGlobalPreferencesFactory;
            moUserPreferencesFactory = poUserPreferencesFactory;
            moDesktopUserLoginService = poDesktopUserLoginService;
            // Runs before the defaults are written, so on a first start the pack step reads global
            // preferences before any may have been saved; a failure there is logged inside
            // ExtractLanguagePacks and start-up goes on.
            ExtractLanguagePacks(cOnlineService.GetAppVersionLong());
            // On first run this can open the setup wizard; if the user cancels, the application
            // ends there.
            WriteDefaultUserSettingsIfNeeded(moDesktopUserLoginService.GetUserId());
            WriteDefaultGlobalSettingsIfNeeded();
            moPatientDataSource = poDataSources.GetPatientDataSource();
            // User preferences exist here: the default-writing step above saved them, or ended the
            // application when the wizard was cancelled.
            var loLocale = new cLocale(moUserDataSource.GetUserPreferences().UiLanguage);
            moLanguageService.ChangeLocaleTo(loLocale);

        }

        /// <summary>
        /// The system zone is captured on first access and cached, so a later change of the Windows
        /// time zone is not seen by this instance.
        /// </summary>
        public DateTimeZone ExecutionContextDateTimeZone => moExecutionContextDateTimeZone ?? (moExecutionContextDateTimeZone = BclDateTimeZone.ForSystemDefault());
        public cLanguageService LanguageService => moLanguageService;

        public string UserId => moDesktopUserLoginService.GetUserId();

        /// <summary>
        /// poValue itself is changed (AdministrationEnabled, UserId) before it is saved and passed
        /// to event handlers, so callers see those changes on their object.
        /// </summary>
        public void UpdateUserPreferencesTo(cUserPreferences poValue, bool pbCalledFromSettings = false)
        {
            var lbPatientConflict = false;

            var leLoadedPatients = moPatientDataSource.GetPatientIds();

            // With administration off only one patient may be stored. The loop stops at the second
            // id: 0 or 1 patients give no conflict, 2 or more give one.
            if (!poValue.AdministrationEnabled)
            {
                short lnPatientCount = 0;
                if (leLoadedPatients.Any())
                {
                    foreach (var _ in leLoadedPatients)
                    {
                        lnPatientCount += 1;
                        if (lnPatientCount > 1)
                        {
                            lbPatientConflict = true;
                            break;
                        }
                    }
                }

                if (lbPatientConflict)
                {
                    // Called from settings, the caller gets the exception and nothing is saved.
                    // Otherwise the user is warned and administration is switched back on before
                    // saving.
                    if (pbCalledFromSettings)
                    {
                        throw new cPatientAdministrationLockedException();
                    }
                    else
                    {
                        moMessageService.DisplayMessage(MylifeTranslationDesigner.GetString("Error"), MylifeTranslationDesigner.GetString("EnablePatientAdministrationQuestion"), TypeOfMessage.Warning, false);
                        poValue.AdministrationEnabled = true;
                    }
                }
            }

            poValue.UserId = UserId;
            moUserDataSource.SaveUserPreferences(moUserPreferencesFactory.ToDataTransport(poValue));

            // Compares by language name, so saving the same language again does not reload the
            // locale.
            if (moLanguageService.CurrentLanguage.Name != poValue.UiLanguage.Name)
            {
                moLanguageService.ChangeLocaleTo(poValue.UiLanguage);
            }

            OnUserPreferencesChangedEvent(poValue);
        }


        public event UserPreferencesChangedDelegate UserPreferencesChanged;

        private void OnUserPreferencesChangedEvent(cUserPreferences poUserPreferences)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot make the invoke hit null.
            UserPreferencesChangedDelegate loChanged = UserPreferencesChanged;
            loChanged?.Invoke(poUserPreferences);
        }

        /// <summary>
        /// Saves only when something changed. That is either a missing record filled through the
        /// wizard, or an existing record with no PatientPreferencesPath.
        /// </summary>
        private void WriteDefaultUserSettingsIfNeeded(string ptUserId)
        {
            var mbNeedsWriteBack = false;
            if (!moUserDataSource.TryGetUserPreferences(out var loUserPreferences))
            {
                // The locale is switched to the Windows language first, so the wizard opens in it.
                moLanguageService.ChangeLocaleTo(cManufacturerDefaults.getWindowsLanguage());
                cUserPreferences loPreferences = cManufacturerDefaults.GetDefaultPreferences();
                Tuple<bool, cUserPreferences> loReturnValue = moMessageService.DisplaySetupWizard(moUserDataSource, cManufacturerDefaults.GetDefaultPreferences(), moLanguageService, moDistributorDataSource, this);
                bool lProceedWithDefaultPreferences = loReturnValue.Item1;
                loPreferences = loReturnValue.Item2;
                loPreferences.UserId = ptUserId;
                if (lProceedWithDefaultPreferences)
                {
                    loUserPreferences = moUserPreferencesFactory.ToDataTransport(loPreferences);
                    mbNeedsWriteBack = true;
                }
                else
                {
                    // Shutdown only queues the shutdown, and the startup would go on to read the
                    // missing preferences; the exit ends it here, as the wizard's close button does.
                    System.Windows.Application.Current.Shutdown();
                    Environment.Exit(0);
                }
            }

            // Also covers preferences that already existed: an empty patient path is filled with
            // the documents folder, which is created first.
            if (loUserPreferences != null && string.IsNullOrEmpty(loUserPreferences.PatientPreferencesPath))
            {
                String lsAppDataPath = GetDocumentsPath();
                Directory.CreateDirectory(lsAppDataPath);
                loUserPreferences.PatientPreferencesPath = lsAppDataPath;
                mbNeedsWriteBack = true;
            }

            if (mbNeedsWriteBack)
            {
                moUserDataSource.SaveUserPreferences(loUserPreferences);
            }
        }

        private void WriteDefaultGlobalSettingsIfNeeded()
        {
            var mbNeedsWriteBack = false;

            // With no stored global preferences, the manufacturer defaults are converted and
            // marked for saving.
            if (!moGlobalDataSource.TryGetGlobalPreferences(out var loGlobalPreferences))
            {
                cGlobalPreferences loPreferences = cManufacturerDefaults.GetDefaultGlobalPreferences();

                loGlobalPreferences = moGlobalPreferencesFactory.ToDataTransport(loPreferences);
                mbNeedsWriteBack = true;
            }

            if (loGlobalPreferences != null)
            {
                Directory.CreateDirectory(GetLocalAppliacationDataPath());
            }

            if (mbNeedsWriteBack)
            {
                moGlobalDataSource.SaveGlobalPreferences(loGlobalPreferences);
            }

            // Reads back through GetGlobalPreferences, so it depends on the save above having run
            // when the record was missing.
            LanguageService.SupportedLanguages = GetGlobalPreferences().SupportedLanguages;
        }

        /// <summary>
        /// Scans the local application data folder for files matching the pattern built for
        /// ptVersion. Each match is extracted and then deleted, so a pack is applied once. Only
        /// when at least one pack was applied is the language list rebuilt and the update time
        /// stored. An exception stops the scan, leaves the current file in place and is only
        /// logged.
        /// </summary>
        public void ExtractLanguagePacks(string ptVersion)
        {
            try
            {
                var files = Directory.GetFiles(cCommonContants.LOCAL_APPLICATION_DATA_PATH);
                var regex = new Regex(cLanguageService.GetLangPackFileRegexPattern(ptVersion));
                if (files.Length > 0)
                {
                    var count = 0;
                    foreach (var fileName in files)
                    {
                        if (regex.IsMatch(fileName))
                        {
                            ExtractLanguagePack(fileName);
                            File.Delete(fileName);
                            count++;
                        }
                    }

                    if (count > 0)
                    {
                        var globalPreferences = GetGlobalPreferences();
                        globalPreferences.LastLanguageUpdate = DateTime.UtcNow;
                        globalPreferences.SupportedLanguages = cLanguageService.CollectSupportedLanguageList();
                        UpdateGlobalPreferences(globalPreferences);
                    }
                }
            }
            catch (Exception e)
            {
                aLogger.LogException(this, e);
            }
        }

        /// <summary>
        /// Sorts entries by extension: .resources go to the languages folder, .pdf to the manual
        /// folder and .txt to the driver language folder. Any other entry, or one whose path leaves
        /// its folder, gets no output file and is skipped. Existing files are overwritten.
        /// </summary>
        private void ExtractLanguagePack(string ptFilename)
        {
            using (var fileStream = new FileStream(ptFilename, FileMode.Open))
            {
                using (var archive = new ZipArchive(fileStream))
                {
                    foreach (var entry in archive.Entries)
                    {
                        var fileName = entry.FullName;

                        string outputFile = null;
                        if (fileName.EndsWith(".resources"))
                        {
                            outputFile = CombineInsideFolder(Path.Combine(cCommonContants.LOCAL_APPLICATION_DATA_PATH, cCommonContants.LANGUAGES_FOLDER), fileName);
                        }
                        else if (fileName.EndsWith(".pdf"))
                        {
                            outputFile = CombineInsideFolder(Path.Combine(cCommonContants.LOCAL_APPLICATION_DATA_PATH, cCommonContants.MANUAL_FOLDER), fileName);
                        }
                        else if (fileName.EndsWith(".txt"))
                        {
                            outputFile = CombineInsideFolder(Path.Combine(cCommonContants.LOCAL_APPLICATION_DATA_PATH, cCommonContants.DRIVER_LANGUAGE_FOLDER), fileName);
                        }

                        if (!string.IsNullOrEmpty(outputFile))
                        {
                            entry.ExtractToFile(outputFile, true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the full path of the entry inside ptFolder, or null if it resolves outside. For
        /// example, with folder C:\Data\Languages, entry de\a.resources gives
        /// C:\Data\Languages\de\a.resources. Entry ..\a.resources gives C:\Data\a.resources, which
        /// fails the prefix test, so null is returned.
        /// </summary>
        private static string CombineInsideFolder(string ptFolder, string ptEntryName)
        {
            var lsFolder = Path.GetFullPath(ptFolder);
            // The trailing separator keeps a sibling such as C:\Data\LanguagesOld from passing the
            // prefix test.
            if (!lsFolder.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                lsFolder += Path.DirectorySeparatorChar;
            }

            var lsFullPath = Path.GetFullPath(Path.Combine(lsFolder, ptEntryName));
            return lsFullPath.StartsWith(lsFolder, StringComparison.OrdinalIgnoreCase) ? lsFullPath : null;
        }

        private void SetBGAccordingInstalledLangauge(cUserPreferences poUserPreferences)
        {
            // InstalledUICulture is the language the operating system was installed with, not the
            // current user's display language.
            CultureInfo loSystemCulture = CultureInfo.InstalledUICulture;

            // Only Italian and French installs switch the unit to mmol/L; for any other language
            // the unit is left as it was.
            if (loSystemCulture.TwoLetterISOLanguageName.ToLower().Equals("it") || loSystemCulture.TwoLetterISOLanguageName.ToLower().Equals("fr"))
            {
                poUserPreferences.PreferredBloodGlucoseUnit = eBloodGlucoseUnit.MmolL;
            }
        }

        /// <summary>
        /// Non-mylife brands use Documents\&lt;app name&gt;; otherwise the app folder is nested
        /// under a "Valrolin" folder.
        /// </summary>
        private string GetDocumentsPath()
        {
            if (cToggleSwitchService.Instance.IsNonMylifeBrand)
            {
                return Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.Personal), cManufacturerConstants.APPLICATION_NAME);
            }
            return Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Valrolin", cManufacturerConstants.APPLICATION_NAME);
        }

        private string GetLocalAppliacationDataPath()
        {
            return cCommonContants.LOCAL_APPLICATION_DATA_PATH;
        }

        public cGlobalPreferences GetGlobalPreferences()
        {
            // Converts the stored transport object through the factory; UpdateGlobalPreferences
            // does the reverse conversion before saving.
            var loDto = moGlobalDataSource.GetGlobalPreferences();
            return moGlobalPreferencesFactory.FromDataTransport(loDto);
        }

        public void UpdateGlobalPreferences(cGlobalPreferences poPreferences)
        {
            moGlobalDataSource.SaveGlobalPreferences(moGlobalPreferencesFactory.ToDataTransport(poPreferences));
        }

        public cUserPreferences GetUserPreferences()
        {
            // Unlike WriteDefaultUserSettingsIfNeeded, this uses the plain getter and expects the
            // preferences the constructor made sure exist.
            var loDto = moUserDataSource.GetUserPreferences();
            return moUserPreferencesFactory.FromDataTransport(loDto);
        }
    }
}
