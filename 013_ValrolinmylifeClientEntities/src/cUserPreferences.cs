/*
 * Holds one user's preferences as view-model properties. Most setters go through the base class's
 * SetProperty, but a few assign their fields directly. Table column settings and the default
 * patient profile are cloned when they are read, so callers get copies. OverwriteSettings, which
 * ApplyTo calls in the reverse direction, copies another instance's values field by field.
 * HasSameValueAs compares only a chosen subset of those values. Changing the default filter id
 * always raises DefaultFilterChangedEvent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NodaTime;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.AppLanguage.Language;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Time;
using Valrolin.mylife.Core.Common.Tables;
using Valrolin.mylife.Data.Entities;
using Autofac;
using System.Runtime.CompilerServices;
using Valrolin.mylife.Client.Entities.EntityBase;

namespace Valrolin.mylife.Client.Entities
{
    /// <summary>
    /// holds all preferences, a user can save local on a per user level
    /// </summary>
    public class cUserPreferences : cEntityViewModelBase
    {
        #region member

        private bool mbAdministrationEnabled;
        private eBloodGlucoseUnit mePreferredBloodGlucoseUnit;
        private eHeightUnit mePreferredHeightUnit;
        private eTimeFormat mePreferredTimeFormat;
        private eWeightUnit mePreferredWeightUnit;
        private cPatientProfile moDefaultPatientProfile;
        private cTableSettingsDTO moTableSettings;
        private cLocale moUiLanguage;
        private cLocale moManualLanguage;
        private string mtDateFormat;
        private int mtDefaultFilterId;
        private string mtInstallationCountryName;
        private string mtUserId;
        private eNutritionUnit mePreferredNutritionUnit;
        private string mtPatientPreferencesPath;
        private string mtPraxisname;
        private string mtWebserviceBaseUrl;
        private bool mbDisplayPraxisNameOnReport;
        private string mtOnlineAccountPassword;
        private string mtOnlineAccountUsername;
        private DateTime mdtLastDistributorUpdate;
        private int miTrendReportSelTimeInterval;
        private List<Guid> moPatientsToDeleteOnline;
        private bool mbModeHasChanged;
        private List<string> moIgnoredVersions;
        private bool mbMenuState;
        /// <summary>
        /// A target of zero mg/dL means the value was never set. The getters below replace zero
        /// with a default when they are read.
        /// </summary>
        private sBloodGlucose msAGPUpperTarget;
        private sBloodGlucose msAGPLowerTarget;
        private eChartScaling meChartScaling;

        #endregion

        #region properties
        /// <summary>
        /// Unlike most properties here, this setter writes the field directly and never calls
        /// SetProperty.
        /// </summary>
        public eChartScaling ChartScaling
        {
            get => meChartScaling;
            set => meChartScaling = value;
        }


        public sBloodGlucose AGPUpperTarget
        {
            get
            {
                // Die Defaults sollten da sein, wenn die Settings nie persistiert wurden
                if (msAGPUpperTarget.AsMgDl == 0)
                    msAGPUpperTarget = sBloodGlucose.FromMgDl(180);
                // Reading stores the default in the field. For this reason OverwriteSettings,
                // which copies through this getter, passes on 180 rather than zero, and an
                // explicit zero set here is replaced on the next read.
                return msAGPUpperTarget;
            }
            set => msAGPUpperTarget = value;
        }

        public sBloodGlucose AGPLowerTarget
        {
            get
            {
                // Same lazy default as the upper target, here 70 mg/dL. Preferences that were
                // never set therefore report a target range of 70 to 180 mg/dL.
                if (msAGPLowerTarget.AsMgDl == 0)
                    msAGPLowerTarget = sBloodGlucose.FromMgDl(70);
                return msAGPLowerTarget;
            }
            set => msAGPLowerTarget = value;
        }

        public bool ModeHasChanged
        {
            get => mbModeHasChanged;
            set => SetProperty(() => ModeHasChanged, ref mbModeHasChanged, value);
        }
        public List<string> IgnoredVersions
        {
            // The getter returns the stored list itself, so a caller who changes the list changes
            // these preferences without any SetProperty call.
            get => moIgnoredVersions;
            set => SetProperty(() => IgnoredVersions, ref moIgnoredVersions, value);
        }
        public List<Guid> PatientsToDeleteOnline
        {
            get => moPatientsToDeleteOnline;
            set => SetProperty(()=>PatientsToDeleteOnline,ref moPatientsToDeleteOnline, value);
        }
        public string OnlineAccountUsername
        {
            get => mtOnlineAccountUsername;
            set => SetProperty(()=>OnlineAccountUsername, ref mtOnlineAccountUsername, value);
        }
        public string OnlineAccountPassword
        {
            get => mtOnlineAccountPassword;
            set =>SetProperty(()=>OnlineAccountPassword,ref mtOnlineAccountPassword, value);
        }
        public bool DisplayPraxisnameOnReport
        {
            get => mbDisplayPraxisNameOnReport;
            set => SetProperty(()=>DisplayPraxisnameOnReport, ref mbDisplayPraxisNameOnReport, value);
        }
        public DateTime LastDistributorUpdate { 
            // Plain field access with no SetProperty. HasSameValueAs compares this value by its
            // Ticks.
            get => mdtLastDistributorUpdate;
            set => mdtLastDistributorUpdate = value;
        }
        public string WebserviceBaseUrl
        {
            get => mtWebserviceBaseUrl; 
            set => SetProperty(()=>WebserviceBaseUrl, ref mtWebserviceBaseUrl, value);
        }

        public string Praxisname { get => mtPraxisname; set => SetProperty(()=>Praxisname, ref mtPraxisname, value); }
        public string UserId
        {
            // Assigned directly. OverwriteSettings does not copy it and HasSameValueAs does not
            // compare it.
            get => mtUserId;
            set => mtUserId = value;
        }
        public string PatientPreferencesPath
        {
            get => mtPatientPreferencesPath;
            set => SetProperty(()=>PatientPreferencesPath, ref mtPatientPreferencesPath, value);
        }

        public bool AdministrationEnabled
        {
            get => mbAdministrationEnabled;
            set => SetProperty(() => AdministrationEnabled, ref mbAdministrationEnabled, value);
        }
        public bool MenuState
        {
            get => mbMenuState;
            set => SetProperty(() => MenuState, ref mbMenuState, value);
        }


        public string DateFormat
        {
            get => mtDateFormat;
            set => SetProperty(() => DateFormat, ref mtDateFormat, value);
        }
        public int DefaultFilterId
        {
            get => mtDefaultFilterId;
            // Only MarkFilterAsDefault sets this. The event is raised after every assignment, even
            // when the value is unchanged.
            private set
            {
                SetProperty(() => DefaultFilterId, ref mtDefaultFilterId, value);
                OnDefaultFilterChangedEvent();
            }
        }

        public cPatientProfile DefaultPatientProfile
        {
            // Returns a clone so callers cannot change the stored profile. The setter, by
            // contrast, stores the instance it is given without cloning it.
            get => (cPatientProfile)moDefaultPatientProfile.Clone();
            set => SetProperty(() => DefaultPatientProfile, ref moDefaultPatientProfile, value);
        }

        public cFilterSettings DefaultFilter 
        {
            // Builds a new instance with fixed values on every read. It does not depend on
            // DefaultFilterId.
            get => new cFilterSettings()
            {
                ShowManualGlucoseEntries = true,
                ShowDeviceGlucoseEntries = true,
                AllDay = true,
                UseMaxAmountOfDayTimes = true,
                MaxAmountOfDayTimes = 3
            };
        }

        public string InstallationCountryName
        {
            get => mtInstallationCountryName;
            set => SetProperty(() => InstallationCountryName, ref mtInstallationCountryName, value);
        }

        public eBloodGlucoseUnit PreferredBloodGlucoseUnit
        {
            get => mePreferredBloodGlucoseUnit;
            set => SetProperty(()=>PreferredBloodGlucoseUnit, ref mePreferredBloodGlucoseUnit, value);
        }

        public eHeightUnit PreferredHeightUnit
        {
            get => mePreferredHeightUnit;
            set => SetProperty(() => PreferredHeightUnit, ref mePreferredHeightUnit, value);
        }

        public eTimeFormat PreferredTimeFormat
        {
            get => mePreferredTimeFormat;
            set => SetProperty(() => PreferredTimeFormat, ref mePreferredTimeFormat, value);
        }

        public eWeightUnit PreferredWeightUnit
        {
            get => mePreferredWeightUnit;
            set => SetProperty(() => PreferredWeightUnit, ref mePreferredWeightUnit, value);
        }

        public eNutritionUnit PreferredNutritionUnit
        {
            get => mePreferredNutritionUnit;
            set => SetProperty(() => PreferredNutritionUnit, ref mePreferredNutritionUnit, value);
        }


        /// <summary>
        /// Private, so the only ways in and out are the cloning methods SetTableSettings and
        /// GetTableSettings.
        /// </summary>
        private cTableSettingsDTO TableSettings
        {
            get => moTableSettings;
            set => SetProperty(()=>TableSettings, ref moTableSettings, value);
        }

        public cLocale UiLanguage
        {
            get => moUiLanguage;
            set => SetProperty(() => UiLanguage, ref moUiLanguage, value);
        }
        public cLocale ManualLanguage
        {
            get => moManualLanguage;
            set => SetProperty(() => ManualLanguage, ref moManualLanguage, value);
        }
        public int TrendReportSelTimeInterval
        {
            get => miTrendReportSelTimeInterval;
            set => SetProperty(()=>TrendReportSelTimeInterval, ref miTrendReportSelTimeInterval, value);
        }

        public event EventHandler DefaultFilterChangedEvent;

        #endregion

        #region methods

        /// <summary>
        /// Copies from this instance into poTarget, which is the reverse of OverwriteSettings.
        /// </summary>
        public void ApplyTo(cUserPreferences poTarget)
        {
            poTarget.OverwriteSettings(this);
        }

        public cTableSettingsDTO GetTableSettings()
        {
            // Callers get their own copy, so changing it does not touch the stored settings until
            // they pass it to SetTableSettings.
            return (cTableSettingsDTO)TableSettings.Clone();
        }

        /// <summary>
        /// Returns a setup with an empty column list when no table settings are stored.
        /// </summary>
        public cTableSetup GetTableSetupFor(eTable peTable)
        {
            var loColumnSettings = new List<sColumnSetting>();
            if (TableSettings != null)
            {
                // Matches column settings whose TableName is the enum member's name as returned by
                // ToString.
                loColumnSettings = TableSettings.ColumnSettings.Where(x => x.TableName == peTable.ToString()).ToList();
            }

            return new cTableSetup(peTable, loColumnSettings);
        }

        /// <summary>
        /// A plain auto-property. OverwriteSettings does not copy it and HasSameValueAs does not
        /// compare it.
        /// </summary>
        public DateTimeZone TimeZone
        {
            get; set;
        }

        /// <summary>
        /// Returns false for null and true for the same reference. Otherwise it compares the listed
        /// values one by one and stops at the first difference.
        /// </summary>
        public bool HasSameValueAs(cUserPreferences poOther)
        {
            if (poOther == null)
            {
                return false;
            }

            if (ReferenceEquals(this, poOther))
            {
                return true;
            }


            // Languages are compared by Name only, and table settings by whether their column
            // settings hold the same items. Chart scaling, the AGP targets, the lists, the online
            // account, the webservice URL, the user id and the default filter id do not take part.
            if ( mbAdministrationEnabled.Equals(poOther.AdministrationEnabled)
                 && string.Equals(moUiLanguage.Name, poOther.UiLanguage.Name)
                 && string.Equals(moManualLanguage.Name, poOther.ManualLanguage.Name)
                 && string.Equals(mtDateFormat, poOther.DateFormat)
                 && moDefaultPatientProfile.HasSameValueAs(poOther.DefaultPatientProfile)
                 && moTableSettings.ColumnSettings.HasSameItems(poOther.GetTableSettings().ColumnSettings)
                 && this.mePreferredBloodGlucoseUnit == poOther.PreferredBloodGlucoseUnit
                 && this.mePreferredHeightUnit == poOther.PreferredHeightUnit
                 && this.mePreferredTimeFormat == poOther.PreferredTimeFormat
                 && this.mePreferredWeightUnit == poOther.PreferredWeightUnit
                 && this.mtInstallationCountryName == poOther.InstallationCountryName
                 && this.mePreferredNutritionUnit == poOther.PreferredNutritionUnit
                 && String.Equals(mtPraxisname, poOther.Praxisname)
                 && string.Equals(mtPatientPreferencesPath, poOther.PatientPreferencesPath)
                 && this.mbDisplayPraxisNameOnReport == poOther.DisplayPraxisnameOnReport
                 && mdtLastDistributorUpdate.Ticks == poOther.LastDistributorUpdate.Ticks
                 && this.miTrendReportSelTimeInterval == poOther.TrendReportSelTimeInterval
                 && this.mbMenuState == poOther.MenuState)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Goes through the private DefaultFilterId setter, so DefaultFilterChangedEvent is raised
        /// on every call.
        /// </summary>
        public void MarkFilterAsDefault(int piFilterId)
        {
            DefaultFilterId = piFilterId;
        }

        public void SetTableSettings(cTableSettingsDTO poTableSettings)
        {
            // Stores a clone, so later changes to the caller's object do not reach these
            // preferences.
            TableSettings = (cTableSettingsDTO)poTableSettings.Clone();
        }

        public void UpdateDefaultProfileTo(cPatientProfile poPatientProfile)
        {
        }

        public void UpdateTableSetup(cTableSetup poTableSetup)
        {
            var loDto = GetTableSettings();
            // Merges the new column settings into a copy. SetTableSettings then stores a clone of
            // that merged copy.
            loDto.UpdateWith(poTableSetup.ColumnSettings);
            SetTableSettings(loDto);
        }

        private void OnDefaultFilterChangedEvent()
        {
            // Copies the handler into a local variable before invoking it. The sender is this
            // instance and the arguments are empty.
            var lhHandler = DefaultFilterChangedEvent;
            lhHandler?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        /// <summary>
        /// Fields are assigned directly, not through SetProperty, apart from the table settings and
        /// the default filter id.
        /// </summary>
        public void OverwriteSettings(cUserPreferences poSettings)
        {
            // The list is assigned by reference, so both instances share it afterwards.
            // PatientsToDeleteOnline, UserId, ModeHasChanged and TimeZone are not copied.
            moIgnoredVersions = poSettings.IgnoredVersions;
            this.mbAdministrationEnabled = poSettings.AdministrationEnabled;
            this.mtDateFormat = poSettings.DateFormat;
            this.mtDefaultFilterId = poSettings.DefaultFilterId;
            // The source getter returns a clone, so this instance gets its own profile object.
            this.moDefaultPatientProfile = poSettings.DefaultPatientProfile;
            // The table settings are cloned twice: once when read from the source and again when
            // stored here.
            this.SetTableSettings(poSettings.GetTableSettings());
            this.mePreferredBloodGlucoseUnit = poSettings.PreferredBloodGlucoseUnit;
            this.mePreferredHeightUnit = poSettings.PreferredHeightUnit;
            this.mePreferredTimeFormat= poSettings.PreferredTimeFormat;
            this.mePreferredWeightUnit = poSettings.PreferredWeightUnit;
            // Both language objects are shared by reference with the source.
            this.moUiLanguage = poSettings.UiLanguage;
            this.moManualLanguage = poSettings.ManualLanguage;
            this.mtInstallationCountryName = poSettings.InstallationCountryName;
            this.mePreferredNutritionUnit = poSettings.PreferredNutritionUnit;
            // The field was already assigned above, but this call raises DefaultFilterChangedEvent
            // once for each overwrite.
            this.MarkFilterAsDefault(poSettings.DefaultFilterId);
            this.mtPraxisname = poSettings.Praxisname;
            this.mbDisplayPraxisNameOnReport = poSettings.DisplayPraxisnameOnReport;
            this.mtOnlineAccountPassword = poSettings.OnlineAccountPassword;
            this.mtOnlineAccountUsername = poSettings.OnlineAccountUsername;
            this.mtPatientPreferencesPath = poSettings.PatientPreferencesPath;
            this.mtPraxisname = poSettings.Praxisname;
            this.mtWebserviceBaseUrl = poSettings.WebserviceBaseUrl;
            this.mdtLastDistributorUpdate = poSettings.LastDistributorUpdate;
            this.miTrendReportSelTimeInterval = poSettings.TrendReportSelTimeInterval;
            this.mbMenuState = poSettings.MenuState;
            // Read through the getters, so a zero target in the source arrives here as its default
            // value.
            this.msAGPLowerTarget = poSettings.AGPLowerTarget;
            this.msAGPUpperTarget = poSettings.AGPUpperTarget;
            this.meChartScaling = poSettings.ChartScaling;
            
        }
    }
}
