/*
 * Converts user preferences in both directions between the client entity and its transport object.
 * Unit, locale and time-format values go through the converter set given to the constructor. The
 * default patient profile goes through the patient profile factory, and time zones go through
 * NodaTime's TZDB provider by id. Reading from transport also stores the built object in a static
 * field of cFileOperations, so the most recent read is visible program-wide. The two writers
 * produce the same fields and differ only in the patient preferences path, which the second
 * rewrites on desktop when it ends with a fixed suffix.
 */
using System;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Data.Entities;
using NodaTime;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Data.TypeConverters;

namespace Valrolin.mylife.Client.Services.EntityFactories
{
    public class cUserPreferencesFactory
    {
        /// <summary>
        /// Source of the locale, blood glucose, height, time format and weight converters that each
        /// conversion method fetches at its start.
        /// </summary>
        private readonly cDataTransportTypeConverters moConverters;
        private readonly cFilterSettingsFactory moFilterSettingFactory;
        /// <summary>
        /// Converts DefaultPatientProfile in both directions, once per conversion.
        /// </summary>
        private readonly cPatientProfileFactory moPatientProfileFactory;


        /// <summary>
        /// Stores the three collaborators as given, with no null checks, so a null converter set or
        /// profile factory only fails once a conversion method uses it.
        /// </summary>
        public cUserPreferencesFactory(cDataTransportTypeConverters pConverters, cFilterSettingsFactory pFilterSettingFactory, cPatientProfileFactory pPatientProfileFactory)
        {
            moConverters = pConverters;
            moFilterSettingFactory = pFilterSettingFactory;
            moPatientProfileFactory = pPatientProfileFactory;
        }


        /// <summary>
        /// poValue must be non-null, because its ManualLanguage is read first. After building the
        /// entity, the method applies table settings, publishes the entity to the static cache,
        /// marks the default filter, resolves the time zone and returns that same entity.
        /// </summary>
        public Entities.cUserPreferences FromDataTransport(cUserPreferencesDTO poValue)
        {
            // The converters are read from the set once into locals and reused by both initializer
            // branches below.
            var _LocaleConverter = moConverters.LocaleTypeConverter;
            var _BloodGlucoseUnitConverter = moConverters.BloodGlucoseUnitConverter;
            var _HeightUnitConverter = moConverters.HeightUnitConverter;
            var _TimeFormatConverter = moConverters.TimeFormatConverter;
            var _WeightUnitConverter = moConverters.WeightUnitConverter;

            cUserPreferences _UserPreferences;
            // A null ManualLanguage selects the branch that fills ManualLanguage from UiLanguage
            // and sets the AGP targets to a fixed 180 and 70 mg/dL, ignoring the transport's AGP
            // values. Otherwise the language and both targets come from the transport. For
            // example, a transport with no ManualLanguage and an AGPUpperTarget of 200 still
            // yields an upper target of 180 mg/dL.
            if (poValue.ManualLanguage == null)
            {
                // LastDistributorUpdate is rebuilt from a tick count, which gives a DateTime of
                // Unspecified kind. The nutrition unit and chart scaling are plain integer casts
                // with no range check, so any int passes through as an enum value.
                _UserPreferences = new cUserPreferences
                {
                    UserId = poValue.UserId,
                    AdministrationEnabled = poValue.AdministrationEnabled,
                    UiLanguage = _LocaleConverter.ToLocaleType(poValue.UiLanguage),
                    ManualLanguage = _LocaleConverter.ToLocaleType(poValue.UiLanguage),
                    InstallationCountryName = poValue.InstallationCountryName,
                    DateFormat = poValue.DateFormat,
                    DefaultPatientProfile = moPatientProfileFactory.FromDataTransport(poValue.DefaultPatientProfile),
                    PreferredBloodGlucoseUnit = _BloodGlucoseUnitConverter.ToBloodGlucoseUnit(poValue.PreferredBloodGlucoseUnit),
                    PreferredHeightUnit = _HeightUnitConverter.ToHeightUnit(poValue.PreferredHeightUnit),
                    PreferredTimeFormat = _TimeFormatConverter.ToTimeFormat(poValue.PreferredTimeFormat),
                    PreferredWeightUnit = _WeightUnitConverter.ToWeightUnit(poValue.PreferredWeightUnit),
                    PreferredNutritionUnit = (eNutritionUnit) poValue.PreferredNutritionUnit,
                    PatientPreferencesPath = poValue.PatientPreferencesPath,
                    Praxisname = poValue.Praxisname,
                    DisplayPraxisnameOnReport = poValue.DisplayPraxisnameOnReport,
                    OnlineAccountUsername = poValue.OnlineAccountUsername,
                    OnlineAccountPassword = poValue.OnlineAccountPassword,
                    WebserviceBaseUrl = poValue.WebserviceBaseUrl,
                    LastDistributorUpdate = new DateTime(poValue.LastDistributorUpdate),
                    TrendReportSelTimeInterval = poValue.TrendReportSelTimeInterval,
                    PatientsToDeleteOnline = poValue.PatientsToDeleteOnline,
                    IgnoredVersions = poValue.IgnoredVersions,
                    MenuState = poValue.MenuState,
                    ChartScaling = (eChartScaling) poValue.ChartScaling,
                    AGPUpperTarget = sBloodGlucose.FromMgDl(180),
                    AGPLowerTarget = sBloodGlucose.FromMgDl(70)
                };
            }
            else
            {
                // Same fields as the branch above, except that ManualLanguage and both AGP targets
                // are read from the transport, the targets in mg/dL.
                _UserPreferences = new cUserPreferences
                {
                    UserId = poValue.UserId,
                    AdministrationEnabled = poValue.AdministrationEnabled,
                    UiLanguage = _LocaleConverter.ToLocaleType(poValue.UiLanguage),
                    ManualLanguage = _LocaleConverter.ToLocaleType(poValue.ManualLanguage),
                    InstallationCountryName = poValue.InstallationCountryName,
                    DateFormat = poValue.DateFormat,
                    DefaultPatientProfile = moPatientProfileFactory.FromDataTransport(poValue.DefaultPatientProfile),
                    PreferredBloodGlucoseUnit = _BloodGlucoseUnitConverter.ToBloodGlucoseUnit(poValue.PreferredBloodGlucoseUnit),
                    PreferredHeightUnit = _HeightUnitConverter.ToHeightUnit(poValue.PreferredHeightUnit),
                    PreferredTimeFormat = _TimeFormatConverter.ToTimeFormat(poValue.PreferredTimeFormat),
                    PreferredWeightUnit = _WeightUnitConverter.ToWeightUnit(poValue.PreferredWeightUnit),
                    PreferredNutritionUnit = (eNutritionUnit) poValue.PreferredNutritionUnit,
                    PatientPreferencesPath = poValue.PatientPreferencesPath,
                    Praxisname = poValue.Praxisname,
                    DisplayPraxisnameOnReport = poValue.DisplayPraxisnameOnReport,
                    OnlineAccountUsername = poValue.OnlineAccountUsername,
                    OnlineAccountPassword = poValue.OnlineAccountPassword,
                    WebserviceBaseUrl = poValue.WebserviceBaseUrl,
                    LastDistributorUpdate = new DateTime(poValue.LastDistributorUpdate),
                    TrendReportSelTimeInterval = poValue.TrendReportSelTimeInterval,
                    PatientsToDeleteOnline = poValue.PatientsToDeleteOnline,
                    IgnoredVersions = poValue.IgnoredVersions,
                    MenuState = poValue.MenuState,
                    ChartScaling = (eChartScaling) poValue.ChartScaling,
                    AGPUpperTarget = sBloodGlucose.FromMgDl(poValue.AGPUpperTarget),
                    AGPLowerTarget = sBloodGlucose.FromMgDl(poValue.AGPLowerTarget)
                };
            }

            // Table settings are applied through a method rather than the initializer, and the
            // writers read them back with GetTableSettings.
            _UserPreferences.SetTableSettings(poValue.TableSettings);
            // This is a static, shared field, so each call that gets this far overwrites it with
            // the object just built, before the default filter and time zone are set below.
            cFileOperations.moUserPreferencesForInitControlCache = _UserPreferences;

            // The default filter id is applied by marking rather than by assignment, and the
            // writers read it back from DefaultFilterId.
            _UserPreferences.MarkFilterAsDefault(poValue.DefaultFilterId);

            // A missing id gives a null zone. An id the TZDB provider does not know also gives
            // null, because GetZoneOrNull returns null instead of throwing. For example,
            // "Europe/Berlin" resolves to a zone, while a misspelt id ends up null just like an
            // absent one.
            if (poValue.TimeZone == null)
            {
                _UserPreferences.TimeZone = null;
            }
            else
            {
                _UserPreferences.TimeZone = DateTimeZoneProviders.Tzdb.GetZoneOrNull(poValue.TimeZone);
            }

            // This is the same object that was stored in the static cache above.
            return _UserPreferences;
        }


        /// <summary>
        /// Reverses FromDataTransport. Enums become ints through the converters or casts, the
        /// distributor update time becomes its tick count, the AGP targets become mg/dL values and
        /// the time zone becomes its id or null. The patient preferences path is copied unchanged.
        /// </summary>
        public cUserPreferencesDTO ToDataTransport(Entities.cUserPreferences poValue)
        {
            var _LocaleConverter = moConverters.LocaleTypeConverter;
            var _BloodGlucoseUnitConverter = moConverters.BloodGlucoseUnitConverter;
            var _HeightUnitConverter = moConverters.HeightUnitConverter;
            var _TimeFormatConverter = moConverters.TimeFormatConverter;
            var _WeightUnitConverter = moConverters.WeightUnitConverter;

            // Unlike the reader, this sets DefaultFilterId and TableSettings directly from the
            // entity.
            var _UserPreferencesDTO = new cUserPreferencesDTO
            {
                UserId = poValue.UserId,
                AdministrationEnabled = poValue.AdministrationEnabled,
                DefaultFilterId = poValue.DefaultFilterId,
                UiLanguage = _LocaleConverter.ToString(poValue.UiLanguage),
                ManualLanguage = _LocaleConverter.ToString(poValue.ManualLanguage),
                InstallationCountryName = poValue.InstallationCountryName,
                TableSettings = poValue.GetTableSettings(),
                DateFormat = poValue.DateFormat,
                DefaultPatientProfile = moPatientProfileFactory.ToDataTransport(poValue.DefaultPatientProfile),
                PreferredBloodGlucoseUnit = _BloodGlucoseUnitConverter.ToInt(poValue.PreferredBloodGlucoseUnit),
                PreferredHeightUnit = _HeightUnitConverter.ToInt(poValue.PreferredHeightUnit),
                PreferredTimeFormat = _TimeFormatConverter.ToInt(poValue.PreferredTimeFormat),
                PreferredWeightUnit = _WeightUnitConverter.ToInt(poValue.PreferredWeightUnit),
                PreferredNutritionUnit = (int) poValue.PreferredNutritionUnit,
                PatientPreferencesPath = poValue.PatientPreferencesPath,
                Praxisname = poValue.Praxisname,
                DisplayPraxisnameOnReport = poValue.DisplayPraxisnameOnReport,
                OnlineAccountUsername = poValue.OnlineAccountUsername,
                OnlineAccountPassword = poValue.OnlineAccountPassword,
                WebserviceBaseUrl = poValue.WebserviceBaseUrl,
                LastDistributorUpdate = poValue.LastDistributorUpdate.Ticks,
                TrendReportSelTimeInterval = poValue.TrendReportSelTimeInterval,
                PatientsToDeleteOnline = poValue.PatientsToDeleteOnline,
                IgnoredVersions = poValue.IgnoredVersions,
                MenuState = poValue.MenuState,
                ChartScaling = (int) poValue.ChartScaling,
                AGPUpperTarget = poValue.AGPUpperTarget.AsMgDl,
                AGPLowerTarget = poValue.AGPLowerTarget.AsMgDl
            };

            // Only the zone id is stored, so reading it back resolves a fresh zone from TZDB.
            if (poValue.TimeZone == null)
            {
                _UserPreferencesDTO.TimeZone = null;
            }
            else
            {
                _UserPreferencesDTO.TimeZone = poValue.TimeZone.Id;
            }

            return _UserPreferencesDTO;
        }


        /// <summary>
        ///     Sets preferred mylife-version-independent path depending on platform.
        /// </summary>
        public cUserPreferencesDTO ToDataTransport(Entities.cUserPreferences poValue, ePlatform poPlatformInformation)
        {
            var _LocaleConverter = moConverters.LocaleTypeConverter;
            var _BloodGlucoseUnitConverter = moConverters.BloodGlucoseUnitConverter;
            var _HeightUnitConverter = moConverters.HeightUnitConverter;
            var _TimeFormatConverter = moConverters.TimeFormatConverter;
            var _WeightUnitConverter = moConverters.WeightUnitConverter;

            // On Desktop the path must be non-null, because EndsWith is called on it; on other
            // platforms it is copied unchanged. The suffix test is exact: a path ending in
            // \Valrolin\ plus APPLICATION_NAME is replaced by the result of
            // GetNewPatientPreferencesPath, while the same path with a trailing backslash is kept.
            var _PatientPreferencesPath = poValue.PatientPreferencesPath;

            // desktop only
            if (poPlatformInformation == ePlatform.Desktop &&
                _PatientPreferencesPath.EndsWith("Valrolin\\" + cManufacturerConstants.APPLICATION_NAME))
                _PatientPreferencesPath = cFileOperations.GetNewPatientPreferencesPath(poPlatformInformation);


            // Like the single-argument overload, this one sets ManualLanguage from the entity.
            var _UserPreferencesDTO = new cUserPreferencesDTO
            {
                UserId = poValue.UserId,
                AdministrationEnabled = poValue.AdministrationEnabled,
                DefaultFilterId = poValue.DefaultFilterId,
                UiLanguage = _LocaleConverter.ToString(poValue.UiLanguage),
                ManualLanguage = _LocaleConverter.ToString(poValue.ManualLanguage),
                InstallationCountryName = poValue.InstallationCountryName,
                TableSettings = poValue.GetTableSettings(),
                DateFormat = poValue.DateFormat,
                DefaultPatientProfile = moPatientProfileFactory.ToDataTransport(poValue.DefaultPatientProfile),
                PreferredBloodGlucoseUnit = _BloodGlucoseUnitConverter.ToInt(poValue.PreferredBloodGlucoseUnit),
                PreferredHeightUnit = _HeightUnitConverter.ToInt(poValue.PreferredHeightUnit),
                PreferredTimeFormat = _TimeFormatConverter.ToInt(poValue.PreferredTimeFormat),
                PreferredWeightUnit = _WeightUnitConverter.ToInt(poValue.PreferredWeightUnit),
                PreferredNutritionUnit = (int) poValue.PreferredNutritionUnit,
                AGPUpperTarget = poValue.AGPUpperTarget.AsMgDl,
                AGPLowerTarget = poValue.AGPLowerTarget.AsMgDl,
                PatientPreferencesPath = _PatientPreferencesPath,
                Praxisname = poValue.Praxisname,
                DisplayPraxisnameOnReport = poValue.DisplayPraxisnameOnReport,
                OnlineAccountUsername = poValue.OnlineAccountUsername,
                OnlineAccountPassword = poValue.OnlineAccountPassword,
                WebserviceBaseUrl = poValue.WebserviceBaseUrl,
                LastDistributorUpdate = poValue.LastDistributorUpdate.Ticks,
                TrendReportSelTimeInterval = poValue.TrendReportSelTimeInterval,
                PatientsToDeleteOnline = poValue.PatientsToDeleteOnline,
                IgnoredVersions = poValue.IgnoredVersions,
                MenuState = poValue.MenuState,
                ChartScaling = (int) poValue.ChartScaling
            };

            if (poValue.TimeZone == null)
            {
                _UserPreferencesDTO.TimeZone = null;
            }
            else
            {
                // Uses the same id-only time zone handling as the single-argument writer.
                _UserPreferencesDTO.TimeZone = poValue.TimeZone.Id;
            }

            return _UserPreferencesDTO;
        }
    }
}
