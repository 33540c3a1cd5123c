/*
 * Backs a general settings view by editing a working copy of the user preferences and writing it
 * back only on save. The preferences cover UI language, manual language, installation country,
 * date format, units, chart scaling and the patient preferences folder. The constructor takes the
 * current preferences from the execution context and calls ReloadSettings, which copies them into
 * the working copy and fills the combobox lists and selections through their backing fields. Each
 * bound setter writes its value into the working copy and raises change notification, and every
 * property change makes the save and cancel commands re-evaluate. Save requires a country, pushes
 * the working copy to the execution context and copies it onto the old preferences, restarting the
 * application when the folder changed; cancel reloads from the old preferences.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.SortingComparer;
using Valrolin.mylife.Client.CommonUI.ViewModels.Base;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.EntityBase;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.AppLanguage.Language;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Time;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Valrolin.mylife.Client.CommonUI.Messages;
using Valrolin.mylife.Client.CommonUI.ViewModels.Pages;
using Valrolin.mylife.Data.DataSource;
using Valrolin.mylife.Core.Common.Tools;
using Valrolin.mylife.Client.CommonUI.UIServices;
using Valrolin.mylife.Client.CommonUI.Models;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Controls
{
    public class cGeneralSettingsControl : cViewModelBase
    {
        #region public consts

        public const string ISRAEL = "Deutschland";

        #endregion

        #region private fields


        private readonly IExecutionContext moExecutionContext;

        private readonly iFormatting moFormatting;

        private readonly ObservableCollection<cLocale> moLocaleCollection;

        /// <summary>
        /// Working copy that every bound setter writes into. It is created empty here and filled
        /// from moOldSettings by ReloadSettings before the view can use it. It holds pending edits
        /// until save pushes it to the execution context, or until cancel overwrites it again.
        /// </summary>
        private readonly cUserPreferences moNewSettings;

        /// <summary>
        /// True only after the folder dialog returned a path different from the current one.
        /// ReloadSettings clears it. Save reads it to choose between restarting the application and
        /// the navigation to the patient page.
        /// </summary>
        private bool mbDirectoryPathHasChanged;

        private cPatientPage moPatientPage;
        /// <summary>
        /// Baseline preferences taken from the execution context at construction. Cancel restores
        /// from it, and save compares the new UI language against it. After a successful save it
        /// receives the working copy's values.
        /// </summary>
        private cUserPreferences moOldSettings;

        private iMessageService moMessageService;
        private IOnlineService moOnlineService;

        private iDistributorDataSource moDistributorDataSource;

        private cManufacturerEventTypes moManufacturerEventTypes;
        private readonly iUIPatientService moPatientService;

        #endregion

        #region constructor

        public cGeneralSettingsControl(cLanguageService poLanguageService, iFormatting poFormatting,
            IExecutionContext poExecutionContext, IOnlineService poOnlineService, cPatientPage poPatientPage,
            iMessageService poMessageService, iDistributorDataSource poDistributorDataSource,
            cManufacturerEventTypes poManufacturerEventTypes,
            iUIPatientService poUIPatientService) : base(poLanguageService)
        {
            moDistributorDataSource = poDistributorDataSource;
            moFormatting = poFormatting;
            moExecutionContext = poExecutionContext;
            moMessageService = poMessageService;
            moOnlineService = poOnlineService;

            moNewSettings = new cUserPreferences();
            moPatientPage = poPatientPage;
            moPatientService = poUIPatientService;

            // The commands are assigned just below and before ReloadSettings, because this handler
            // calls RaiseCanExecuteChanged on them and ReloadSettings raises property changes.
            // Calling ReloadSettings earlier would make the handler reach commands that are still
            // null.
            PropertyChanged += OnPropertyChangedEvent;

            SaveGeneralCommand = new RelayCommand(ActionOnGeneralSave);
            CancelCommand = new RelayCommand(ActionOnCancel);
            ChangeDirectoryCommand = new RelayCommand(ChangeDirectoryAction);

            mbDirectoryPathHasChanged = false;

            moManufacturerEventTypes = poManufacturerEventTypes;
            IOrderedEnumerable<cLocale> sortedEnum =
                moExecutionContext.LanguageService.SupportedLanguages
                    .OrderBy(x => x.DisplayName, StringComparer.InvariantCultureIgnoreCase);
            moLocaleCollection = new ObservableCollection<cLocale>(sortedEnum);

            moOldSettings = moExecutionContext.GetUserPreferences();
            ReloadSettings();
        }



        #endregion

        #region properties

        public string LowerChartSettingLabel
        {
            get
            {
                // Builds the label from a fixed mg/dL value, shown in the selected unit with the
                // matching translated unit suffix. It is recomputed on every read, and the
                // SelectedBloodGlucoseUnit setter raises its change.
                var lowerBoundChartSetting = sBloodGlucose.FromMgDl(400);
                return (SelectedBloodGlucoseUnit == eBloodGlucoseUnit.MmolL
                            ? lowerBoundChartSetting.GetAsTextInUnits(eBloodGlucoseUnit.MmolL) + " " + MylifeTranslationDesigner.GetString("BloodGlucoseUnitmmol")
                            : lowerBoundChartSetting.GetAsTextInUnits(eBloodGlucoseUnit.MG_DL) + " " + MylifeTranslationDesigner.GetString("BloodGlucoseUnitmgdl"));
            }
        }

        private bool mbCountryDDlEnabled;
        public bool CountryDDlEnabled
        {
            get { return mbCountryDDlEnabled;}
            set { mbCountryDDlEnabled = value; RaisePropertyChanged(nameof(CountryDDlEnabled)); }
        }

        public string UpperChartSettingLabel
        {
            get
            {
                // Same construction as LowerChartSettingLabel, but from a different fixed mg/dL
                // value.
                var upperBoundChartSetting = sBloodGlucose.FromMgDl(600);
                return (SelectedBloodGlucoseUnit == eBloodGlucoseUnit.MmolL
                            ? upperBoundChartSetting.GetAsTextInUnits(eBloodGlucoseUnit.MmolL) + " " + MylifeTranslationDesigner.GetString("BloodGlucoseUnitmmol")
                            : upperBoundChartSetting.GetAsTextInUnits(eBloodGlucoseUnit.MG_DL) + " " + MylifeTranslationDesigner.GetString("BloodGlucoseUnitmgdl"));
            }
        }

        protected override void OnViewLoaded()
        {
            // Refreshes the country list bindings each time the view loads, before deciding
            // whether the country dropdown is editable.
            ValidateGeneral();
            RaisePropertyChanged(nameof(AvailableCountries));
            RaisePropertyChanged("AvailableCountriesModel");

            var enumer = AvailableCountries.GetEnumerator();
            // The first MoveNext is false for an empty list, which enables the dropdown. Otherwise
            // the second MoveNext is true only if there are at least two entries. For example, a
            // single distributor country gives true then false, so the dropdown is disabled and
            // the user cannot change the country.
            CountryDDlEnabled = !enumer.MoveNext() || enumer.MoveNext();
        }

        #region Chart Settings
        /// <summary>
        /// Chart scaling auto or fixed
        /// </summary>
        public eChartScaling ChartScaling
        {
            get
            {
                return meChartScaling;
            }

            set
            {
                meChartScaling = value;
                moNewSettings.ChartScaling = value;
                RaisePropertyChanged(nameof(ChartScaling));
            }
        }
        private eChartScaling meChartScaling;
        #endregion

        #region Combobox – Country Settings
        public cModelSorter<cCountryModel> AvailableCountries
        {
            get { return mcolCountries; }
        }
        private cModelSorter<cCountryModel> mcolCountries;

        #endregion

        #region Combobox - Date Formats
        public cModelSorter<cDateFormatModel> AvailableDateFormats
        {
            get { return mcolDatesFormats; }
            set { mcolDatesFormats = value;
                RaisePropertyChanged(nameof(AvailableDateFormats));
            }
        }

        private cModelSorter<cDateFormatModel> mcolDatesFormats;


        private cPositionModel<cDateFormatModel> moSelectedDateFormat;

        public cPositionModel<cDateFormatModel> SelectedDateFormate
        {
            get
            {
                return moSelectedDateFormat;
            }

            set
            {
                // A null value is ignored, so clearing the selection from the view keeps the
                // previous format in both the field and the working copy.
                if (value != null)
                {
                    moNewSettings.DateFormat = value.Model.DateFormat;
                    moSelectedDateFormat = value;
                    RaisePropertyChanged(nameof(SelectedDateFormate));
                }
            }
        }

        #endregion

        #region Combobox – Country Settings
        public cModelSorter<cLocale> AvailableLanguages
        {
            get { return mcolLocales; }
        }
        private cModelSorter<cLocale> mcolLocales;
        #endregion

        #region Combobox – Manual Languages
        public cModelSorter<cLocale> AvailableManualLanguages
        {
            get { return mcolManualLocales; }
            set { mcolManualLocales = value; 
                  RaisePropertyChanged(nameof(AvailableManualLanguages)); }
        }

        private cModelSorter<cLocale> mcolManualLocales;
        #endregion

        #region Combobox - User Languages

        private cPositionModel<cLocale> moSelectedUserLanguage;

        public cPositionModel<cLocale> SelectedUserLanguage
        {
            get
            {
                return moSelectedUserLanguage;
            }
            set
            {
                if (value != null)
                {
                    moSelectedUserLanguage = value;
                    moNewSettings.UiLanguage = value.Model;
                    RaisePropertyChanged(nameof(SelectedUserLanguage));
                }
                else
                {
                    // Unlike country and date format, a null selection is accepted and clears the
                    // UI language in the working copy.
                    moSelectedUserLanguage = null;
                    moNewSettings.UiLanguage = null;
                    RaisePropertyChanged(nameof(SelectedUserLanguage));
                }
            }
        }
        #endregion

        #region Combobox - User Manual Languages

        private cPositionModel<cLocale> moSelectedUserManualLanguage;

        public cPositionModel<cLocale> SelectedUserManualLanguage
        {
            get
            {
                return moSelectedUserManualLanguage;
            }
            set
            {
                if (value != null)
                {
                    moSelectedUserManualLanguage = value;
                    moNewSettings.ManualLanguage = value.Model;
                    RaisePropertyChanged(nameof(SelectedUserManualLanguage));
                }
                else
                {
                    moSelectedUserManualLanguage = null;
                    moNewSettings.ManualLanguage = null;
                    RaisePropertyChanged(nameof(SelectedUserManualLanguage));
                }
            }
        }
        #endregion

        #region Combobox - Country

        private cPositionModel<cCountryModel> moSelectedUserCountry;

        public cPositionModel<cCountryModel> SelectedUserCountry
        {
            get
            {
                return moSelectedUserCountry;
            }
            set
            {
                // A null value is ignored here, so once a country is selected it cannot be
                // cleared. ValidateGeneral blocks saving while no country has been selected.
                if (value != null)
                {
                    moSelectedUserCountry = value;
                    moNewSettings.InstallationCountryName = value.Model.Country;
                    RaisePropertyChanged(nameof(SelectedUserCountry));
                }
            }
        }
        #endregion


        #region Combobox – Units
        private eBloodGlucoseUnit meSelectedBloodGlucoseUnit;
        private eWeightUnit meSelectedWeightUnit;
        private eHeightUnit meSelectedHeightUnit;
        private eTimeFormat meSelectedTimeFormat;

        public eBloodGlucoseUnit SelectedBloodGlucoseUnit
        {
            get
            {
                return meSelectedBloodGlucoseUnit;
            }

            set
            {
                meSelectedBloodGlucoseUnit = value;
                moNewSettings.PreferredBloodGlucoseUnit = value;
                RaisePropertyChanged(nameof(SelectedBloodGlucoseUnit));
                // Both chart labels depend on the selected unit, so their bindings are refreshed
                // with it.
                RaisePropertyChanged(nameof(LowerChartSettingLabel));
                RaisePropertyChanged(nameof(UpperChartSettingLabel));
            }
        }

        public eWeightUnit SelectedWeightUnit
        {
            get
            {
                return meSelectedWeightUnit;
            }

            set
            {
                meSelectedWeightUnit = value;
                moNewSettings.PreferredWeightUnit = value;
                RaisePropertyChanged(nameof(SelectedWeightUnit));
            }
        }

        public eHeightUnit SelectedHeightUnit
        {
            get
            {
                return meSelectedHeightUnit;
            }

            set
            {
                meSelectedHeightUnit = value;
                moNewSettings.PreferredHeightUnit = value;
                RaisePropertyChanged(nameof(SelectedHeightUnit));
            }
        }

        public eTimeFormat SelectedTimeFormat
        {
            get
            {
                return meSelectedTimeFormat;
            }

            set
            {
                meSelectedTimeFormat = value;
                moNewSettings.PreferredTimeFormat = meSelectedTimeFormat;
                RaisePropertyChanged(nameof(SelectedTimeFormat));
            }
        }
        #endregion Units

        #region Filepath Settings

        public string DirectoryPath
        {
            get { return mtDirectoryPath; }
            set
            {
                // Set updates the field and notifies for DirectoryPath. RaisePropertyChanged(null)
                // then tells bindings that every property changed, and it also passes through
                // OnPropertyChangedEvent to refresh the commands.
                Set(() => DirectoryPath, ref mtDirectoryPath, value);
                moNewSettings.PatientPreferencesPath = value;
                RaisePropertyChanged(null);
            }
        }

        #endregion

        #region Commands
        /// <summary>
        /// RelayCommand to save the new General Settings
        /// </summary>
        public RelayCommand SaveGeneralCommand
        {
            get;
            private set;
        }
       
        /// <summary>
        /// RelayCommand to Cancel the changes that are made to the General Settings
        /// </summary>
        public RelayCommand CancelCommand
        {
            get;
            private set;
        }
        /// <summary>
        /// RelayCommand to open a FolderBrowserDialog and change the Directory Path of the Patient Preferences
        /// </summary>
        public RelayCommand ChangeDirectoryCommand
        {
            get;
            private set;
        }
        #endregion
        #endregion

        #region Classes

        public class cDateFormatModel
        {
            public cDateFormatModel(string ptDateFormat)
            {
                DateFormat = ptDateFormat;
            }

            public string DateFormat { get; set; }
        }
        #endregion

        #region private Methods
        /// <summary>
        /// Writes the backing fields directly and raises notifications by hand instead of using the
        /// setters. The working copy already matches moOldSettings after ReloadSettings' ApplyTo,
        /// so nothing needs to be written into it again. The lists are rebuilt from their sources
        /// on every reload.
        /// </summary>
        private void AssignValuesToFields()
        {
            mtDirectoryPath = moOldSettings.PatientPreferencesPath;
            RaisePropertyChanged(nameof(DirectoryPath));
            meSelectedTimeFormat = moOldSettings.PreferredTimeFormat;
            RaisePropertyChanged(nameof(SelectedTimeFormat));
            meSelectedBloodGlucoseUnit = moOldSettings.PreferredBloodGlucoseUnit;
            RaisePropertyChanged(nameof(SelectedBloodGlucoseUnit));
            meSelectedHeightUnit = moOldSettings.PreferredHeightUnit;
            RaisePropertyChanged(nameof(SelectedHeightUnit));
            meSelectedWeightUnit = moOldSettings.PreferredWeightUnit;
            RaisePropertyChanged(nameof(SelectedWeightUnit));
            meChartScaling = moOldSettings.ChartScaling;
            RaisePropertyChanged(nameof(ChartScaling));
            // Countries come from the distributor data source and are ordered with an invariant,
            // case-insensitive comparison before being wrapped. For example, "austria", "Belgium"
            // and "Austria" are ordered by letters regardless of case.
            IOrderedEnumerable<string> sortedCountries = moDistributorDataSource.GetDistributorCountries()
                                                         .OrderBy(x => x, StringComparer.InvariantCultureIgnoreCase);
            List<cCountryModel> countrNames = new List<cCountryModel>();
            foreach (string entry in sortedCountries)
            {
                countrNames.Add(new cCountryModel(entry)); 
            }
            mcolCountries = new cModelSorter<cCountryModel>(countrNames, new cNoSortingComparer());
            RaisePropertyChanged(nameof(AvailableCountries));
            // Yields null when the stored installation country is not in the distributor list. In
            // that case save returns without saving until the user picks a country.
            moSelectedUserCountry = mcolCountries.Where(x => x.Model.Country == moOldSettings.InstallationCountryName).FirstOrDefault();
            RaisePropertyChanged(nameof(SelectedUserCountry));
            List<cDateFormatModel> colDates = new List<cDateFormatModel>();
            // Date formats keep the order in which moFormatting supplies them.
            foreach (string entry in  moFormatting.AvailableDateFormats)
            {
                colDates.Add(new cDateFormatModel(entry)); 
            }
            mcolDatesFormats = new cModelSorter<cDateFormatModel>(colDates, new cNoSortingComparer());
            List<string> mtFormatlist = mcolDatesFormats.Select(x => x.Model.DateFormat).ToList();
            RaisePropertyChanged(nameof(AvailableDateFormats));
            mtFormatlist.BinarySearch(moOldSettings.DateFormat);
            // Selection is found by exact string equality with the stored format, and is null if
            // the format is not offered.
            moSelectedDateFormat = mcolDatesFormats.Where(x => x.Model.DateFormat == moOldSettings.DateFormat).FirstOrDefault();
            RaisePropertyChanged(nameof(SelectedDateFormate));
            var localeList = moExecutionContext.LanguageService.SupportedLanguages;
            mcolLocales = new cModelSorter<cLocale>(localeList, new cNoSortingComparer());
            RaisePropertyChanged(nameof(AvailableLanguages));
            var manualLocaleList = moExecutionContext.LanguageService.ManualLanguages;
            mcolManualLocales = new cModelSorter<cLocale>(manualLocaleList, new cNoSortingComparer());
            // Matches by display name, lowercased and trimmed, so " English" and "english" select
            // the same entry. When the stored manual language is null, the right side is null and
            // no entry matches, leaving the selection null.
            moSelectedUserManualLanguage = mcolManualLocales.Where(x => x.Model.DisplayName.ToLower().Trim() == moOldSettings.ManualLanguage?.DisplayName.ToLower().Trim()).FirstOrDefault();
            RaisePropertyChanged(nameof(SelectedUserManualLanguage));
            // Same name-based matching as the manual language, applied to the supported UI
            // languages.
            moSelectedUserLanguage = mcolLocales.Where(x => x.Model.DisplayName.ToLower().Trim() == moOldSettings.UiLanguage?.DisplayName.ToLower().Trim()).FirstOrDefault();
            RaisePropertyChanged(nameof(SelectedUserLanguage));
        }
        #endregion

        #region Command Actions
        /// <summary>
        /// Brings up the FolderBrowserDiologue and asks the user to enter a new fold
        /// </summary>
        public void ChangeDirectoryAction()
        {
            // Creates a FolderBrowserDialog to change the filepath of the Patient Preferences
            var oFolderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            // The dialog opens at the folder from the execution context's current preferences, not
            // at a pending DirectoryPath chosen earlier in this session.
            oFolderBrowserDialog.SelectedPath = moExecutionContext.GetUserPreferences().PatientPreferencesPath;

            // Show the Dialog if a chosen folder was found to change the display string on the UI
            if (oFolderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            { 
                // Only a path that differs from the current one, or any path when none is set,
                // updates DirectoryPath and marks the folder as changed. Picking the same folder
                // again therefore never triggers a restart.
                if (string.IsNullOrEmpty(mtDirectoryPath) || !mtDirectoryPath.Equals(oFolderBrowserDialog.SelectedPath))
                {
                    DirectoryPath = oFolderBrowserDialog.SelectedPath;
                    mbDirectoryPathHasChanged = true;
                }
            }
            // if no folder is picked, the old path remains
        }
        private string mtDirectoryPath;

        /// <summary>
        /// Runs for every property change raised by this view model, including the null-name change
        /// from DirectoryPath, so the command bindings re-query their executable state.
        /// </summary>
        private void OnPropertyChangedEvent(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            //For the save/cancel button to change accordingly
            SaveGeneralCommand.RaiseCanExecuteChanged();
            CancelCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Discards pending edits by copying moOldSettings back over the working copy and
        /// reselecting everything.
        /// </summary>
        private void ActionOnCancel()
        {
            ReloadSettings();
        }

        private void ActionOnGeneralSave()
        {
            // Returns without any message when no country with a non-blank name is selected.
            if (!ValidateGeneral())
            {
                return;
            }

            try
            {
                // The working copy is handed over with the flag marking the call as coming from
                // the settings screen.
                moExecutionContext.UpdateUserPreferencesTo(moNewSettings, pbCalledFromSettings: true);
            }
            catch (Exception oExc)
            {
                // On failure the exception is shown and the method returns before moOldSettings is
                // touched. The pending edits and the folder flag therefore stay in place, so the
                // user can retry or cancel.
                moMessageService.DisplayException(oExc, true);
                return;
            }

            // Compares object identity, not names. A null selection against a non-null stored
            // language also counts as a change and refills the manufacturer event list.
            if (!ReferenceEquals(SelectedUserLanguage?.Model, moOldSettings.UiLanguage))
            {
                moManufacturerEventTypes.FillManufacturerEventList();
            }

            if (mbDirectoryPathHasChanged)
            {
                moMessageService.DisplayMessage(MylifeTranslationDesigner.GetString("RestartRequired"), MylifeTranslationDesigner.GetString("RestartApplication"), TypeOfMessage.Information, false);
                // Starts a new process from the entry assembly's location, after the message, and
                // then requests shutdown. Execution continues below, so the old preferences are
                // still updated from the working copy.
                Process.Start(System.Windows.Application.ResourceAssembly.Location);
                System.Windows.Application.Current.Shutdown();
            }
            // The baseline now matches the saved values, so a later cancel restores to them.
            // CleanAll is called on both objects afterwards.
            moNewSettings.ApplyTo(moOldSettings);
            moOldSettings.CleanAll();
            moNewSettings.CleanAll();
            // Navigation to the patient page happens only without a restart, with administration
            // disabled, and when the patient service returns zero patients.
            if (!mbDirectoryPathHasChanged)
            {
                if (!moExecutionContext.GetUserPreferences().AdministrationEnabled)
                {
                    if (moPatientService.GetAllPatients().Count == 0)
                    {
                        Messenger.Default.Send(new cNavigateToViewModelMessage { GoToViewModel = typeof(cPatientPage) });
                    }
                }
            }

            // Re-notifies the manual language selection and list after the save.
            RaisePropertyChanged(nameof(SelectedUserManualLanguage));
            RaisePropertyChanged(nameof(AvailableManualLanguages));
        }

        /// <summary>
        /// The only rule checked is that a country is selected and its name is not null, empty or
        /// whitespace.
        /// </summary>
        private bool ValidateGeneral()
        {
            if (SelectedUserCountry == null || string.IsNullOrWhiteSpace(SelectedUserCountry.Model.Country))
                return false;

            return true;
        }

        /// <summary>
        /// Order matters here. The working copy is overwritten from the baseline first, then the
        /// flag is cleared, and only then are the fields and selections rebuilt from the baseline.
        /// This leaves the view, the working copy and the baseline in agreement.
        /// </summary>
        private void ReloadSettings()
        {
            moOldSettings.ApplyTo(moNewSettings);
            moNewSettings.CleanAll();
            mbDirectoryPathHasChanged = false;
            AssignValuesToFields();
        }
        #endregion
    }
}
