/*
 * Holds one user's application preferences for serialization and compares two preference sets by
 * value. The preferences cover languages, formats, units, filters, report and chart settings,
 * online account details and two lists. ObjectsAreEqual handles reference identity and nulls
 * first. It then compares every property declared here, passing the profile, filters and table
 * settings to their own types' ObjectsAreEqual and the two lists to an inherited overload.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Valrolin.mylife.Data.Entities;

namespace Valrolin.mylife.Data.Entities
{
    /// <summary>
    /// [DataContract] makes serialization opt-in, so only properties carrying [DataMember] are
    /// written. A new property without the attribute is dropped without any error.
    /// </summary>
    [DataContract]
    public class cUserPreferencesDTO : cDataTransferObjectBase
    {
        #region Public Properties

        [DataMember(Name = "UserId")]
        public string UserId { get; set; }

        [DataMember(Name = "AdministrationEnabled")]
        public bool AdministrationEnabled { get; set; }

        [DataMember(Name = "MenuState")]
        public bool MenuState { get; set; }

        [DataMember(Name = "UiLanguage")]
        public string UiLanguage { get; set; }

        [DataMember(Name = "ManualLanguage")]
        public string ManualLanguage { get; set; }

        [DataMember(Name = "InstallationCountryName")]
        public string InstallationCountryName { get; set; }

        [DataMember(Name = "DateFormat")]
        public string DateFormat { get; set; }

        /// <summary>
        /// When no profile is set, null is passed as it is to cPatientProfileDTO.ObjectsAreEqual.
        /// </summary>
        [DataMember(Name = "DefaultPatientProfile")]
        public cPatientProfileDTO DefaultPatientProfile { get; set; }

        [DataMember(Name = "Filter1")]
        public cFilterSettingsDTO Filter1 { get; set; }

        [DataMember(Name = "Filter2")]
        public cFilterSettingsDTO Filter2 { get; set; }

        [DataMember(Name = "DefaultFilterId")]
        public int DefaultFilterId { get; set; }

        [DataMember(Name = "TableSettings")]
        public cTableSettingsDTO TableSettings { get; set; }

        /// <summary>
        /// The preferred unit and format values are plain ints that are compared by value; this
        /// class places no limit on their range.
        /// </summary>
        [DataMember(Name = "PreferredBloodGlucoseUnit")]
        public int PreferredBloodGlucoseUnit { get; set; }

        [DataMember(Name = "PreferredHeightUnit")]
        public int PreferredHeightUnit { get; set; }

        [DataMember(Name = "PreferredTimeFormat")]
        public int PreferredTimeFormat { get; set; }

        [DataMember(Name = "PreferredWeightUnit")]
        public int PreferredWeightUnit { get; set; }

        [DataMember(Name = "PreferredNutritionUnit")]
        public int PreferredNutritionUnit { get; set; }

        /// <summary>
        /// Serialized as "PreferencesPath" rather than under the property name, so stored data
        /// keeps that key even if the property is renamed.
        /// </summary>
        [DataMember(Name = "PreferencesPath")]
        public string PatientPreferencesPath { get; set; }

        [DataMember(Name = "Praxisname")]
        public string Praxisname { get; set; }

        [DataMember(Name = "DisplayPraxisnameOnReport")]
        public bool DisplayPraxisnameOnReport { get; set; }

        [DataMember(Name = "OnlineAccountUsername")]
        public string OnlineAccountUsername { get; set; }

        [DataMember(Name = "OnlineAccountPassword")]
        public string OnlineAccountPassword { get; set; }

        [DataMember(Name = "WebserviceBaseUrl")]
        public string WebserviceBaseUrl { get; set; }

        [DataMember(Name = "TimeZone")]
        public string TimeZone { get; set; }

        [DataMember(Name = "LastDistributorUpdate")]
        public long LastDistributorUpdate { get; set; }

        [DataMember(Name = "TrendReportSelTimeInterval")]
        public int TrendReportSelTimeInterval { get; set; }

        /// <summary>
        /// ObjectsAreEqual compares this list through an inherited overload. The only overload
        /// declared here takes cUserPreferencesDTO, and a List&lt;Guid&gt; cannot bind to it. A
        /// null list is passed on unchanged.
        /// </summary>
        [DataMember(Name = "PatientsToDeleteOnline")]
        public List<Guid> PatientsToDeleteOnline { get; set; }

        [DataMember(Name = "IgnoredVersions")]
        public List<string> IgnoredVersions { get; set; }

        [DataMember(Name = "ChartScaling")]
        public int ChartScaling { get; set; }

        [DataMember(Name = "AGPUpperTarget")]
        public decimal AGPUpperTarget { get; set; }

        [DataMember(Name = "AGPLowerTarget")]
        public decimal AGPLowerTarget { get; set; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Same reference, including both null, returns true; exactly one null returns false.
        /// </summary>
        public static bool ObjectsAreEqual(cUserPreferencesDTO poPref1, cUserPreferencesDTO poPref2)
        {
            if (ReferenceEquals(poPref1, poPref2))

            {
                return true;
            }

            if (poPref1 == null || poPref2 == null)
            {
                return false;
            }
            // The chain stops at the first mismatch. Its order differs from the declaration order
            // (MenuState is checked near the end), but it still covers every property declared in
            // this class. Decimal targets compare by value, so 180.0 and 180 are equal. Filter1
            // and Filter2 are matched slot by slot, so two sets holding the same filters swapped
            // count as different. A property added to the class needs a matching check here.
            return poPref1.UserId == poPref2.UserId &&
                   poPref1.AdministrationEnabled == poPref2.AdministrationEnabled &&
                   poPref1.UiLanguage == poPref2.UiLanguage &&
                   poPref1.ManualLanguage == poPref2.ManualLanguage &&
                   poPref1.InstallationCountryName == poPref2.InstallationCountryName &&
                   poPref1.DateFormat == poPref2.DateFormat &&
                   cPatientProfileDTO.ObjectsAreEqual(poPref1.DefaultPatientProfile, poPref2.DefaultPatientProfile) &&
                   cFilterSettingsDTO.ObjectsAreEqual(poPref1.Filter1, poPref2.Filter1) && cFilterSettingsDTO.ObjectsAreEqual(poPref1.Filter2, poPref2.Filter2) &&
                   poPref1.DefaultFilterId == poPref2.DefaultFilterId &&
                   cTableSettingsDTO.ObjectsAreEqual(poPref1.TableSettings, poPref2.TableSettings) &&
                   poPref1.PreferredBloodGlucoseUnit == poPref2.PreferredBloodGlucoseUnit &&
                   poPref1.PreferredHeightUnit == poPref2.PreferredHeightUnit &&
                   poPref1.PreferredTimeFormat == poPref2.PreferredTimeFormat &&
                   poPref1.PreferredWeightUnit == poPref2.PreferredWeightUnit &&
                   poPref1.PreferredNutritionUnit == poPref2.PreferredNutritionUnit &&
                   poPref1.PatientPreferencesPath == poPref2.PatientPreferencesPath &&
                   poPref1.Praxisname == poPref2.Praxisname &&
                   poPref1.DisplayPraxisnameOnReport == poPref2.DisplayPraxisnameOnReport &&
                   poPref1.OnlineAccountUsername == poPref2.OnlineAccountUsername &&
                   poPref1.OnlineAccountPassword == poPref2.OnlineAccountPassword &&
                   poPref1.WebserviceBaseUrl == poPref2.WebserviceBaseUrl &&
                   poPref1.TimeZone == poPref2.TimeZone &&
                   poPref1.LastDistributorUpdate == poPref2.LastDistributorUpdate &&
                   poPref1.TrendReportSelTimeInterval == poPref2.TrendReportSelTimeInterval &&
                   ObjectsAreEqual(poPref1.PatientsToDeleteOnline, poPref2.PatientsToDeleteOnline) &&
                   poPref1.MenuState == poPref2.MenuState &&
                   ObjectsAreEqual(poPref1.IgnoredVersions, poPref2.IgnoredVersions) &&
                   poPref1.ChartScaling == poPref2.ChartScaling &&
                   poPref1.AGPLowerTarget == poPref2.AGPLowerTarget &&
                   poPref1.AGPUpperTarget == poPref2.AGPUpperTarget
                   ;
        }

        #endregion
    }
}
