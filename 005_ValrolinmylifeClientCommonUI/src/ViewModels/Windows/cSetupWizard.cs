/*
 * Backs a setup wizard that collects UI language, manual language, installation country, date and
 * time format, mode and measurement units, writing each choice into the shared cUserPreferences as
 * soon as its property is set. The constructor fills the choice lists from manufacturer defaults,
 * the language service and the distributor data source, and preselects the country when just one
 * is offered. Each pair of booleans is kept opposite by one private change method, which then
 * notifies all properties. UserCanGoForward tells the view when a step's selections are complete.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using Valrolin.mylife.Client.CommonUI.Code;
using Valrolin.mylife.Client.CommonUI.Models;
using Valrolin.mylife.Client.CommonUI.SortingComparer;
using Valrolin.mylife.Client.CommonUI.ViewModels.Controls;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Services;
using Valrolin.mylife.Client.Services.Formatting;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.AppLanguage.Language;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Time;
using Valrolin.mylife.Data.DataSource;
using Action = System.Action;

namespace Valrolin.mylife.Client.CommonUI.ViewModels.Windows
{
    public class cSetupWizard: ViewModelBase
    {
        /// <summary>
        /// Each choice list is wrapped in a cModelSorter with cNoSortingComparer; selected items
        /// are cPositionModel wrappers whose Model holds the actual value.
        /// </summary>
        private cModelSorter<cLocale> moLocaleCollection;
        private cModelSorter<cLocale> moManualLocaleCollection;
        private cModelSorter<cCountryModel> moDistributorsCountriesCollection;
        private readonly cModelSorter<cGeneralSettingsControl.cDateFormatModel> moDateFormats;
        /// <summary>
        /// Starts true; in this class it changes only through the AdministrationMode setter.
        /// </summary>
        private bool mbAdministrationMode = true;
        private bool mbUserCanGoForward;
        private cPositionModel<cGeneralSettingsControl.cDateFormatModel> mtSelectedDateFormat;
        private IOnlineDataSource moOnlineDataSource;
        private cLanguageService moLangServ;
        private cUserPreferences moUserPreferences;
        private bool mbClinicMode;
        private bool mbSelfManagement;
        private bool mbTimeFormatAmPm;
        private bool mbTimeFormat24;
        private bool mbHeightUnitBasedOnCentimeters;
        private bool mbHeightUnitBaseOnFeet;
        private bool mbWeightBasedOnKilograms;
        private bool mbWeightBasedOnPounds;
        private bool mbBloodGlucoseUnitIsBasedOnMolarity;
        private bool mbBloodGlucoseUnitIsBasedOnWeight;
        private cPositionModel<cCountryModel> mtSelectedCountry;
        private cPositionModel<cLocale> moSelectedLanguage;
        private cPositionModel<cLocale> moSelectedManualLanguage;
        private bool mbRegional;
        private bool mbDateTime;
        private bool mbUnits;
        /// <summary>
        /// Starts true while Previous and Finish start false.
        /// </summary>
        private bool mbNext = true;
        private bool mbPrevious;
        private bool mbFinish;
        private bool mbValidationErrorWeight;

        public cSetupWizard(cUserPreferences poUserPreferences, cLanguageService poLanguageService, iDistributorDataSource poDistributorDataSource)
        {
            // Assigned first because the SelectedCountry setter, which may run further down,
            // writes into it.
            UserPreferences = poUserPreferences;
            LangServ = poLanguageService;
            var localeCollection = new List<cLocale>();
            // Languages come from the manufacturer default preferences, manual languages from the
            // language service.
            foreach (var localeItem in cManufacturerDefaults.GetDefaultGlobalPreferences().SupportedLanguages)
            {
                localeCollection.Add(localeItem);
            }

            moLocaleCollection = new cModelSorter<cLocale>(localeCollection, new cNoSortingComparer());

            var manualLocaleCollection = LangServ.ManualLanguages;
            moManualLocaleCollection = new cModelSorter<cLocale>(manualLocaleCollection, new cNoSortingComparer());

            // Deferred query; ToList below runs GetDistributorCountries once and wraps each entry
            // in a cCountryModel.
            IEnumerable<cCountryModel> loDistributorsCountries =
            from loDistributor in poDistributorDataSource.GetDistributorCountries() 
            select new cCountryModel(loDistributor);

            moDistributorsCountriesCollection =
                new cModelSorter<cCountryModel>(loDistributorsCountries.ToList(), new cNoSortingComparer());

            var dateFormatCollection = new List<IDateFormattingStrategy>
            {
                new cDateFormatDDMMYYDot(),
                new cDateFormatDDMMYYSlash(),
                new cDateFormatMMDDYYDot(),
                new cDateFormatMMDDYYSlash(),
                new cDateFormatYYMMDDHyphen()
            };

            // Preselects only when exactly one country is offered: 1 country gives Any true and
            // Count 1 < 2, so it is chosen; 0 or 3 countries leave the choice to the user.
            if (moDistributorsCountriesCollection.Any() && moDistributorsCountriesCollection.Count() < 2)
            {
                SelectedCountry = moDistributorsCountriesCollection.First();
            }

            // IsCountrySelectionEnabled is computed and has no setter, so its change is announced
            // by hand.
            RaisePropertyChanged("IsCountrySelectionEnabled");

            var dateFormats = new List<cGeneralSettingsControl.cDateFormatModel>();
            foreach (var dateFormatting in dateFormatCollection)
            {
                // Only each strategy's Name is passed on to the date format model.
                dateFormats.Add(new cGeneralSettingsControl.cDateFormatModel(dateFormatting.Name));
            }

            moDateFormats = new cModelSorter<cGeneralSettingsControl.cDateFormatModel>(dateFormats, new cNoSortingComparer());
        }
        /// <summary>
        /// False when the list is missing or holds fewer than two countries, matching the automatic
        /// preselection of a single country in the constructor.
        /// </summary>
        public bool IsCountrySelectionEnabled
        {
            get
            {
                if (moDistributorsCountriesCollection == null || 
                    moDistributorsCountriesCollection.Count() < 2)
                {
                    return false;
                }

                return true;
            }
        }

        public bool UserCanGoForward
        {
            get { return mbUserCanGoForward; }
            // Raises the notification on every assignment, even when the value is unchanged.
            set { mbUserCanGoForward = value; RaisePropertyChanged("UserCanGoForward"); }
        }

        public cModelSorter<cGeneralSettingsControl.cDateFormatModel> AvailableDateFormats
        {
            get { return moDateFormats; }
        }

        public cPositionModel<cGeneralSettingsControl.cDateFormatModel> SelectedDateFormat
        {
            get { return mtSelectedDateFormat; }
            set
            {
                // value.Model is read before the null test below, so a null value or Model throws
                // here; the preference is written before the property itself changes.
                UserPreferences.DateFormat = value.Model.DateFormat;
                Set(() => SelectedDateFormat, ref mtSelectedDateFormat, value);
                // Forward is enabled only when a time format is also chosen; this setter never
                // turns it off.
                if (TimeFormat24 || TimeFormatAmPm)
                {
                    if (value != null && value.Model != null)
                    {
                        UserCanGoForward = true;
                    }
                }
            }
        }

        public IOnlineDataSource OnlineDataSource
        {
            get => moOnlineDataSource;
            set => moOnlineDataSource = value;
        }

        public cLanguageService LangServ
        {
            get => moLangServ;
            set => moLangServ = value;
        }

        public cUserPreferences UserPreferences
        {
            get => moUserPreferences;
            // Replacing the preferences raises a notification but does not reapply earlier choices
            // to the new object.
            set
            {
                moUserPreferences = value;
                RaisePropertyChanged(nameof(UserPreferences));
            }
        }

        public bool ClinicMode
        {
            get => mbClinicMode;
            // ClinicMode and SelfManagementMode share one change method, so setting
            // SelfManagementMode true means clinic mode false, and setting it false turns clinic
            // mode on.
            set => SetClinicModeEnabledOrDisabled(value);
        }

        public bool SelfManagementMode
        {
            get => mbSelfManagement;
            set => SetClinicModeEnabledOrDisabled(!value);
        }

        private void SetClinicModeEnabledOrDisabled(bool pbEnabled)
        {
            // Any mode choice allows moving forward; the two flags are kept opposite and clinic
            // mode is mirrored into the preferences' AdministrationEnabled, not into
            // AdministrationMode.
            UserCanGoForward = true;
            mbClinicMode = pbEnabled;
            mbSelfManagement = !pbEnabled;
            UserPreferences.AdministrationEnabled = pbEnabled;
            // A null property name tells listeners that all properties may have changed, so both
            // flags of the pair refresh together.
            RaisePropertyChanged(propertyName: null);
        }

        public bool TimeFormatAmPm
        {
            get => mbTimeFormatAmPm;
            set
            {
                // Setting AmPm false selects 24-hour format, so the pair acts as two exclusive
                // options: false on one means true on the other.
                var timeformat = value ? eTimeFormat.AmPm : eTimeFormat.Format24;
                ChangePreferredTimeFormatTo(timeformat);
            }
        }

        public bool TimeFormat24
        {
            get => mbTimeFormat24;
            set
            {
                var timeformat = value ? eTimeFormat.Format24 : eTimeFormat.AmPm;
                ChangePreferredTimeFormatTo(timeformat);
            }
        }

        private void ChangePreferredTimeFormatTo(eTimeFormat preferredTimeFormat)
        {
            if (preferredTimeFormat == eTimeFormat.Format24)
            {
                mbTimeFormat24 = true;
                mbTimeFormatAmPm = false;
            }
            else
            {
                mbTimeFormatAmPm = true;
                mbTimeFormat24 = false;
            }

            // Forward needs a chosen date format as well as a time format.
            if (SelectedDateFormat != null && SelectedDateFormat.Model != null)
            {
                UserCanGoForward = true;
            }

            UserPreferences.PreferredTimeFormat = preferredTimeFormat;
            RaisePropertyChanged(propertyName: null);
        }

        public bool HeightUnitBasedOnCentimeters
        {
            get => mbHeightUnitBasedOnCentimeters;
            set
            {
                var heightUnit = value ? eHeightUnit.METRIC : eHeightUnit.IMPERIAL;
                ChangePreferredHeightUnitTo(heightUnit);
            }
        }

        public bool HeightUnitBaseOnFeet
        {
            get => mbHeightUnitBaseOnFeet;
            set
            {
                var heightUnit = value ? eHeightUnit.IMPERIAL : eHeightUnit.METRIC;
                ChangePreferredHeightUnitTo(heightUnit);
            }
        }

        private void ChangePreferredHeightUnitTo(eHeightUnit preferredHeightUnit)
        {
            // Forward is allowed once weight and blood glucose units are both already chosen; the
            // height pair is not tested because it is being set now.
            if (WeightBasedOnPounds || WeightBasedOnKilograms)
            {
                if (BloodGlucoseUnitIsBasedOnMolarity || BloodGlucoseUnitIsBasedOnWeight)
                {
                    UserCanGoForward = true;
                }
            }

            if (preferredHeightUnit == eHeightUnit.METRIC)
            {
                mbHeightUnitBasedOnCentimeters = true;
                mbHeightUnitBaseOnFeet = false;
            }
            else
            {
                mbHeightUnitBaseOnFeet = true;
                mbHeightUnitBasedOnCentimeters = false;
            }

            UserPreferences.PreferredHeightUnit = preferredHeightUnit;
            RaisePropertyChanged(propertyName: null);
        }

        public bool WeightBasedOnKilograms
        {
            get => mbWeightBasedOnKilograms;
            set
            {
                var weightUnit = value ? eWeightUnit.METRIC : eWeightUnit.IMPERIAL;
                ChangePreferredWeightUnitTo(weightUnit);
            }
        }

        public bool WeightBasedOnPounds
        {
            get => mbWeightBasedOnPounds;
            set
            {
                var weightUnit = value ? eWeightUnit.IMPERIAL : eWeightUnit.METRIC;
                ChangePreferredWeightUnitTo(weightUnit);
            }
        }

        private void ChangePreferredWeightUnitTo(eWeightUnit preferredWeightUnit)
        {
            // Same rule as for height: height and blood glucose must both already be chosen.
            if (HeightUnitBaseOnFeet || HeightUnitBasedOnCentimeters)
            {
                if (BloodGlucoseUnitIsBasedOnMolarity || BloodGlucoseUnitIsBasedOnWeight)
                {
                    UserCanGoForward = true;
                }
            }

            if (preferredWeightUnit == eWeightUnit.METRIC)
            {
                mbWeightBasedOnKilograms = true;
                mbWeightBasedOnPounds = false;
            }
            else
            {
                mbWeightBasedOnPounds = true;
                mbWeightBasedOnKilograms = false;
            }

            UserPreferences.PreferredWeightUnit = preferredWeightUnit;
            RaisePropertyChanged(propertyName: null);
        }

        public bool BloodGlucoseUnitIsBasedOnMolarity
        {
            get => mbBloodGlucoseUnitIsBasedOnMolarity;
            set
            {
                // MmolL when true, MG_DL when false, mirrored by the other property of the pair.
                var bloodGlucoseUnit = value ? eBloodGlucoseUnit.MmolL : eBloodGlucoseUnit.MG_DL;
                ChangePreferredBloodGlucoseUnitTo(bloodGlucoseUnit);
            }
        }

        public bool BloodGlucoseUnitIsBasedOnWeight
        {
            get => mbBloodGlucoseUnitIsBasedOnWeight;
            set
            {
                var bloodGlucoseUnit = value ? eBloodGlucoseUnit.MG_DL : eBloodGlucoseUnit.MmolL;
                ChangePreferredBloodGlucoseUnitTo(bloodGlucoseUnit);
            }
        }

        private void ChangePreferredBloodGlucoseUnitTo(eBloodGlucoseUnit actualValue)
        {
            // Forward needs height and weight already chosen.
            if (HeightUnitBasedOnCentimeters || HeightUnitBaseOnFeet)
            {
                if (WeightBasedOnKilograms || WeightBasedOnPounds)
                {
                    UserCanGoForward = true;
                }
            }

            if (actualValue == eBloodGlucoseUnit.MmolL)
            {
                mbBloodGlucoseUnitIsBasedOnMolarity = true;
                mbBloodGlucoseUnitIsBasedOnWeight = false;
            }
            else
            {
                mbBloodGlucoseUnitIsBasedOnWeight = true;
                mbBloodGlucoseUnitIsBasedOnMolarity = false;
            }

            UserPreferences.PreferredBloodGlucoseUnit = actualValue;
            RaisePropertyChanged(propertyName: null);
        }

        /// <summary>
        /// True only when both languages and the country are chosen with a model. The three
        /// selection setters assign its result, so they can turn forward back off, while the date,
        /// time, unit and mode setters only ever turn it on.
        /// </summary>
        private bool CanUserGoForward()
        {
            return
                moSelectedLanguage != null &&
                moSelectedLanguage.Model != null &&
                moSelectedManualLanguage != null &&
                moSelectedManualLanguage.Model != null &&
                mtSelectedCountry != null &&
                mtSelectedCountry.Model != null;
        }
        public cPositionModel<cCountryModel> SelectedCountry
        {
            get => mtSelectedCountry;
            set
            {
                // value.Model is read first, so value and its Model must not be null; the country
                // name goes into the preferences before the property changes.
                UserPreferences.InstallationCountryName = value.Model.Country;
                Set(() => SelectedCountry, ref mtSelectedCountry, value);
                UserCanGoForward = CanUserGoForward();
            }
        }

        public cModelSorter<cCountryModel> AvailableCountries
        {
            get => moDistributorsCountriesCollection;
        }

        public cPositionModel<cLocale> SelectedLanguage
        {
            get { return moSelectedLanguage; }
            set
            {
                // The language service switches locale before the preference and the property are
                // updated.
                moLangServ.ChangeLocaleTo(value.Model);
                UserPreferences.UiLanguage = value.Model;
                Set(() => SelectedLanguage, ref moSelectedLanguage, value);
                UserCanGoForward = CanUserGoForward();
            }
        }

        public cPositionModel<cLocale> SelectedManualLanguage
        {
            get { return moSelectedManualLanguage; }
            set
            {
                // Unlike SelectedLanguage, only the preference changes; the language service is
                // not told.
                UserPreferences.ManualLanguage = value.Model;
                Set(() => SelectedManualLanguage, ref moSelectedManualLanguage, value);
                UserCanGoForward = CanUserGoForward();
            }
        }

        public cModelSorter<cLocale> AvailableLanguages
        {
            get { return moLocaleCollection; }
        }

        public cModelSorter<cLocale> AvailableManualLanguages
        {
            get { return moManualLocaleCollection; }
        }

        /// <summary>
        /// Kept separate from the ClinicMode flags; changing it does not touch the preferences.
        /// </summary>
        public bool AdministrationMode
        {
            get => mbAdministrationMode;
            set => Set(ref mbAdministrationMode, value);
        }

        /// <summary>
        /// Regional, DateTime, Units, Next, Previous and Finish are plain notifying flags that this
        /// class never reads; they change only through their setters.
        /// </summary>
        public bool Regional
        {
            get { return mbRegional; }
            set { Set(ref mbRegional, value); }
        }

        public bool DateTime
        {
            get { return mbDateTime; }
            set { Set(ref mbDateTime, value); }
        }

        public bool Units
        {
            get { return mbUnits; }
            set { Set(ref mbUnits, value); }
        }

        public bool Next
        {
            get { return mbNext; }
            set { Set(ref mbNext, value); }
        }

        public bool Previous
        {
            get { return mbPrevious; }
            set { Set(ref mbPrevious, value); }
        }

        public bool Finish
        {
            get { return mbFinish; }
            set { Set(ref mbFinish, value); }
        }

        /// <summary>
        /// Plain notifying flag; nothing in this class sets or reads it beyond the property itself.
        /// </summary>
        public bool ValidationErrorWeight
        {
            get { return mbValidationErrorWeight; }
            set { Set(ref mbValidationErrorWeight, value); }
        }
    }
}
