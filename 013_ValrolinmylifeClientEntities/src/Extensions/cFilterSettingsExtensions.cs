/*
 * Applies filter settings to a patient profile's daily time ranges and renders the chosen settings
 * as localized text. TickOfDayFitsProfileSettings accepts a tick of the day when AllDay is set, or
 * when any selected meal or night period of the profile contains that tick.
 * GetSelectedSettingsAsString lists the glucose-source choices, then either AllDay alone or each
 * selected period, joined with "; " in the given culture.
 */
using System.Collections.Generic;
using System.Globalization;
using Valrolin.mylife.Core.AppLanguage;

namespace Valrolin.mylife.Client.Entities.Extensions
{
public static class cFilterSettingsExtensions
{
        /// <summary>
        /// Checks run in order and return at the first match, and with no flag set the result is
        /// false. Periods may overlap, but one match is enough. For example, NightTime selected
        /// with a night range of 22:00 to 06:00 matches a tick at 02:00, because the profile's
        /// range test wraps past midnight.
        /// </summary>
        public static bool TickOfDayFitsProfileSettings(this cFilterSettings poSelf, long plTickOfTheDay, cPatientProfile poProfile)
        {
                if ( poSelf.AllDay)
                {
                        return true;
                }

                if (poSelf.NightTime && poProfile.IsInNightTime(plTickOfTheDay))
                {
                        return true;
                }

                if (poSelf.BeforeBreakfast && poProfile.IsBeforeBreakfast(plTickOfTheDay))
                {
                        return true;
                }

                if (poSelf.AfterBreakfast && poProfile.IsAfterBreakfast(plTickOfTheDay))
                {
                        return true;
                }

                if (poSelf.BeforeLunch && poProfile.IsBeforeLunch(plTickOfTheDay))
                {
                        return true;
                }

                if (poSelf.AfterLunch && poProfile.IsAfterLunch(plTickOfTheDay))
                {
                        return true;
                }

                if (poSelf.BeforeDinner && poProfile.IsBeforeDinner(plTickOfTheDay))
                {
                        return true;
                }

                if (poSelf.AfterDinner && poProfile.IsAfterDinner(plTickOfTheDay))
                {
                        return true;
                }

                return false;
        }

        /// <summary>
        /// Missing resource keys give null from ResourceManager.GetString, and string.Join turns a
        /// null into empty text between the separators.
        /// </summary>
        public static string GetSelectedSettingsAsString(this cFilterSettings poSelf, CultureInfo poCultureInfo, bool pbIsCgmData)
        {
                List<string> loSelectedFilterCategories = new List<string>();

                // When pbIsCgmData is true, the manual entry is always left out and the device
                // entry is always added, whatever the settings say.
                if (poSelf.ShowManualGlucoseEntries && !pbIsCgmData)
                {
                        loSelectedFilterCategories.Add(MylifeTranslation.ResourceManager.GetString("ShowManualGlucoseEntries", poCultureInfo));
                }

                if (poSelf.ShowDeviceGlucoseEntries || pbIsCgmData)
                {
                        loSelectedFilterCategories.Add(MylifeTranslation.ResourceManager.GetString("ShowDeviceGlucoseEntries", poCultureInfo));
                }

                if (poSelf.AllDay)
                {
                        // Period flags that are also set are ignored, but the glucose-source
                        // entries added above are kept.
                        loSelectedFilterCategories.Add(MylifeTranslation.ResourceManager.GetString("AllDay", poCultureInfo));
                        // ACC2-750 if AllDay return only AllDay as there are no combinations to show in a formatted filterset
                        return string.Join("; ", loSelectedFilterCategories);
                }

                // The text lists the before periods, then night, then the after periods, which is
                // not the order TickOfDayFitsProfileSettings checks them in.
                if (poSelf.BeforeBreakfast)
                {
                        loSelectedFilterCategories.Add(MylifeTranslation.ResourceManager.GetString("BeforeBreakfast", poCultureInfo));
                }

                if (poSelf.BeforeLunch)
                {
                        loSelectedFilterCategories.Add(MylifeTranslation.ResourceManager.GetString("BeforeLunch", poCultureInfo));
                }

                if (poSelf.BeforeDinner)
                {
                        loSelectedFilterCategories.Add(MylifeTranslation.ResourceManager.GetString("BeforeDinner", poCultureInfo));
                }

                if (poSelf.NightTime)
                {
                        loSelectedFilterCategories.Add(MylifeTranslation.ResourceManager.GetString("NightTime", poCultureInfo));
                }

                if (poSelf.AfterBreakfast)
                {
                        loSelectedFilterCategories.Add(MylifeTranslation.ResourceManager.GetString("AfterBreakfast", poCultureInfo));
                }

                if (poSelf.AfterLunch)
                {
                        loSelectedFilterCategories.Add(MylifeTranslation.ResourceManager.GetString("AfterLunch", poCultureInfo));
                }

                if (poSelf.AfterDinner)
                {
                        loSelectedFilterCategories.Add(MylifeTranslation.ResourceManager.GetString("AfterDinner", poCultureInfo));
                }

                // With nothing selected the result is an empty string; the "{0}" format adds
                // nothing to the joined text.
                return string.Format("{0}", string.Join("; ", loSelectedFilterCategories));
        }
}
}
