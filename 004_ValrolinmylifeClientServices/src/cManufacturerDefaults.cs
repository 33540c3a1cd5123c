/*
 * Builds fresh first-run settings. GetDefaultPreferences fills the user preferences with units,
 * formats, the language the operating system was installed with, and a default patient profile.
 * GetDefaultGlobalPreferences collects the supported languages, and
 * GetDefaultTrackedManufacturerEvents gives the event type ids that a new profile tracks. Every
 * call constructs new objects and lists, so a caller can change what it gets without touching what
 * another caller got.
 */
using System.Collections.Generic;
using System.Globalization;
using NodaTime;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.AppLanguage.Language;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Common.Time;
using Valrolin.mylife.Client.Services.Formatting;
using Valrolin.mylife.Data.Entities;

namespace Valrolin.mylife.Client.Services
{
    /// <summary>
    /// The settings a new installation starts with: the user and global preferences written on
    /// first run, and the event types a new patient tracks.
    /// </summary>
    public static class cManufacturerDefaults
    {
        #region Public Methods

        /// <summary>
        /// getWindowsLanguage is called twice, so UiLanguage and ManualLanguage start with the same
        /// culture name but as two separate cLocale objects.
        /// </summary>
        public static cUserPreferences GetDefaultPreferences()
        {
            var loPreferences = new cUserPreferences()
            {
                PreferredBloodGlucoseUnit = eBloodGlucoseUnit.MG_DL,
                PreferredNutritionUnit = eNutritionUnit.Carbohydrate,
                PreferredWeightUnit = eWeightUnit.METRIC,
                PreferredHeightUnit = eHeightUnit.METRIC,
                PreferredTimeFormat = eTimeFormat.Format24,
                DateFormat = cDateFormatDDMMYYDot.FormatName,
                UiLanguage = getWindowsLanguage(),
                ManualLanguage = getWindowsLanguage(),
                ChartScaling = eChartScaling.Automatic,
                PatientsToDeleteOnline = new List<System.Guid>(),
                IgnoredVersions = new List<string>(),
                DefaultPatientProfile = GetDefaultPatientProfile()
            };
            // Table settings are set through a method after the initializer, and they start from
            // an empty cTableSettingsDTO rather than from any saved column layout.
            loPreferences.SetTableSettings(new cTableSettingsDTO());
            return loPreferences;
        }

        public static cGlobalPreferences GetDefaultGlobalPreferences()
        {
            return new cGlobalPreferences()
            {
                SupportedLanguages = cLanguageService.CollectSupportedLanguageList()
            };
        }

        public static List<int> GetDefaultTrackedManufacturerEvents()
        {
            // The blood glucose event types come first, then the six collection-initializer
            // entries are appended with Add in the listed order.
            return new List<int>(cManufacturerEventTypes.GetBloodGlucoseEventTypes())
            {
                cManufacturerEventTypes.MealBolusId, cManufacturerEventTypes.BolusExtended, cManufacturerEventTypes.BolusCombined,
                cManufacturerEventTypes.FoodId, cManufacturerEventTypes.ExerciseId, cManufacturerEventTypes.BasalInsulinId
            };
        }

        public static cLocale getWindowsLanguage()
        {
            // InstalledUICulture is the UI culture the operating system was installed with, not
            // the current user's display language; for example, a German install gives a locale
            // named de-DE.
            return new cLocale(CultureInfo.InstalledUICulture.Name);
        }

        #endregion


        #region Private Methods

        private static cPatientProfile GetDefaultPatientProfile()
        {
            // All glucose limits are in mg/dL: hypo at 70, target from 70 to 180, hyper at 250.
            // Each rating band needs a smaller average, deviation or hypo count than the band
            // below it; for example, an average of 150 misses the excellent limit of 140 but meets
            // the good limit of 160. The meal time ranges follow each other without gaps from
            // 00:00 to 22:00, each To equal to the next From, so 22:00 to midnight falls in none
            // of them.
            return new cPatientProfile()
            {
                GlucoseHypo = sBloodGlucose.FromMgDl(70),
                GlucoseTargetLower = sBloodGlucose.FromMgDl(70),
                GlucoseTargetUpper = sBloodGlucose.FromMgDl(180),
                GlucoseHyper = sBloodGlucose.FromMgDl(250),
                AvBloodGlucoseReadingExcellentSmallerThan = sBloodGlucose.FromMgDl(140),
                AvBloodGlucoseReadingGoodSmallerThan = sBloodGlucose.FromMgDl(160),
                AvBloodGlucoseReadingSatisfactorySmallerThan = sBloodGlucose.FromMgDl(180),
                StandardDeviationExcellentSmallerThan = sBloodGlucose.FromMgDl(30),
                StandardDeviationGoodSmallerThan = sBloodGlucose.FromMgDl(40),
                StandardDeviationSatisfactorySmallerThan = sBloodGlucose.FromMgDl(50),
                AvNumberOfHyposExcellentSmallerThan = 4,
                AvNumberOfHyposGoodSmallerThan = 8,
                AvNumberOfHyposSatisfactorySmallerThan = 12,
                FrequencyBgExcellentGreaterThan = 3,
                FrequencyBgGoodGreaterThan = 2,
                FrequencyBgSatisfactoryGreaterThan = 1,
                FrequencyBgPoorGreaterThan = 25,
                ListOfTrackedEventTypeIDs = GetDefaultTrackedManufacturerEvents(),
                NightTimeRangeFrom = new LocalTime(0, 0),
                NightTimeRangeTo = new LocalTime(6, 0),
                BeforeBreakfastTimeRangeFrom = new LocalTime(6, 0),
                BeforeBreakfastTimeRangeTo = new LocalTime(8, 0),
                AfterBreakfastTimeRangeFrom = new LocalTime(8, 0),
                AfterBreakfastTimeRangeTo = new LocalTime(11, 0),
                BeforeLunchTimeRangeFrom = new LocalTime(11, 0),
                BeforeLunchTimeRangeTo = new LocalTime(13, 0),
                AfterLunchTimeRangeFrom = new LocalTime(13, 0),
                AfterLunchTimeRangeTo = new LocalTime(17, 0),
                BeforeDinnerTimeRangeFrom = new LocalTime(17, 0),
                BeforeDinnerTimeRangeTo = new LocalTime(19, 0),
                AfterDinnerTimeRangeFrom = new LocalTime(19, 0),
                AfterDinnerTimeRangeTo = new LocalTime(22, 0)
            };
        }

        #endregion
    }
}
