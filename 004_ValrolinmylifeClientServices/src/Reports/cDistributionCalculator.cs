/*
 * Sorts blood-glucose readings into an all-day distribution and into at most one daily period
 * (night, or before or after breakfast, lunch or dinner) defined by the patient profile, and
 * tracks the lowest and highest reading seen. ProcessEvent is called once per reading and fills
 * the shared cBgDistributionValues. FillResult then hands those values to the statistics result
 * and adds localized after-meal labels. SetLabelTexts works on poResult.BgDistribution, so it
 * needs FillResult to have run first on the same result.
 */
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Entities.Extensions;
using Valrolin.mylife.Client.Services.Reports.Distribution;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Logging;

namespace Valrolin.mylife.Client.Services.Reports
{
    public class cDistributionCalculator : iBgCalculator
    {
        private readonly cDateTimeService moDateTimeService;
        private readonly cPatientProfile moPatientProfile;
        /// <summary>
        /// Holds every per-period distribution; it is built for the preferred unit given to the
        /// constructor.
        /// </summary>
        private readonly cBgDistributionValues moValues;

        private int miAfterBreakfastCount;
        private int miAfterLunchCount;
        private int miAfterDinnerCount;
        private sBloodGlucose mdMaxValue;
        private sBloodGlucose mdMinValue;
        /// <summary>
        /// Without this flag the minimum would start at the default sBloodGlucose value, and no
        /// real reading could replace it when that default is lower.
        /// </summary>
        private bool mbHasMinValue;

        public cDistributionCalculator(cDateTimeService poDateTimeService, cPatientProfile poPatientProfile, eBloodGlucoseUnit pePreferredBloodGlucoseUnit)
        {
            moDateTimeService = poDateTimeService;

            moPatientProfile = poPatientProfile;

            moValues = new cBgDistributionValues(poPatientProfile, pePreferredBloodGlucoseUnit);
        }

        public void ProcessEvent(cEventBg poBgEvent)
        {
            if (mdMaxValue < poBgEvent.Value)
            {
                mdMaxValue = poBgEvent.Value;
            }

            if (!mbHasMinValue || mdMinValue > poBgEvent.Value)
            {
                mdMinValue = poBgEvent.Value;
                mbHasMinValue = true;
            }

            // Every reading is counted all day, in addition to at most one detailed period chosen
            // below.
            moValues.AllDay.AddToDistribution(poBgEvent.Value);

            // Patient-profile periods are tested against the tick within the day in the current
            // time zone, not against the absolute instant.
            long lTickOfDay = moDateTimeService.TickOfDayInCurrentTimeZoneFor(poBgEvent.EventDateTime.ToUnixTimeTicks());

            UpdateDetailedRangeFor(poBgEvent, lTickOfDay);
        }

        /// <summary>
        /// Tests the periods in a fixed order and stops at the first match, so a tick that falls in
        /// two overlapping profile ranges is counted only in the earlier one (night before
        /// breakfast, and so on). A reading outside all seven ranges appears only in AllDay.
        /// </summary>
        private void UpdateDetailedRangeFor(cEventBg poBgEvent, long plTickOfDay)
        {
            if (moPatientProfile.IsInNightTime(plTickOfDay))
            {
                moValues.NightTime.AddToDistribution(poBgEvent.Value);
                return;
            }

            if (moPatientProfile.IsBeforeBreakfast(plTickOfDay))
            {
                moValues.BeforeBreakfast.AddToDistribution(poBgEvent.Value);
                return;
            }

            if (moPatientProfile.IsAfterBreakfast(plTickOfDay))
            {
                moValues.AfterBreakfast.AddToDistribution(poBgEvent.Value);
                return;
            }

            if (moPatientProfile.IsBeforeLunch(plTickOfDay))
            {
                moValues.BeforeLunch.AddToDistribution(poBgEvent.Value);
                return;
            }

            if (moPatientProfile.IsAfterLunch(plTickOfDay))
            {
                moValues.AfterLunch.AddToDistribution(poBgEvent.Value);
                return;
            }

            if (moPatientProfile.IsBeforeDinner(plTickOfDay))
            {
                moValues.BeforeDinner.AddToDistribution(poBgEvent.Value);
                return;
            }

            if (moPatientProfile.IsAfterDinner(plTickOfDay))
            {
                moValues.AfterDinner.AddToDistribution(poBgEvent.Value);
            }
        }

        /// <summary>
        /// If no reading was processed, LowestReading and HighestReading receive the default
        /// sBloodGlucose values.
        /// </summary>
        public void FillResult(cStatisticsResult poResult)
        {
            poResult.BgDistribution = moValues;
            string bgDistributionBreakfastLocalized = MylifeTranslationDesigner.GetString("BGReadingsAfterBreakfast");
            string bgDistributionLunchLocalized = MylifeTranslationDesigner.GetString("BGReadingsAfterLunch");
            string bgDistributionDinnerLocalized = MylifeTranslationDesigner.GetString("BGReadingsAfterDinner");

            // The templates are filled positionally: {0} gets the reading count for the period,
            // {1} the range start and {2} the range end from the profile.
            string bGReadingsAfterBreakfast = string.Format(bgDistributionBreakfastLocalized, poResult.BgDistribution.AfterBreakfast.TotalBGAmount, moPatientProfile.AfterBreakfastTimeRangeFrom, moPatientProfile.AfterBreakfastTimeRangeTo);
            string bGReadingsAfterLunch = string.Format(bgDistributionLunchLocalized, poResult.BgDistribution.AfterLunch.TotalBGAmount, moPatientProfile.AfterLunchTimeRangeFrom, moPatientProfile.AfterLunchTimeRangeTo);
            string bGReadingsAfterDinner = string.Format(bgDistributionDinnerLocalized, poResult.BgDistribution.AfterDinner.TotalBGAmount, moPatientProfile.AfterDinnerTimeRangeFrom, moPatientProfile.AfterDinnerTimeRangeTo);

            // Each model pairs the formatted label with the same count that was used inside the
            // label text.
            poResult.BgDistribution.BGReadingsAfterBreakfast = new cDecimalAndLabelModel(bGReadingsAfterBreakfast, poResult.BgDistribution.AfterBreakfast.TotalBGAmount);
            poResult.BgDistribution.BGReadingsAfterLunch = new cDecimalAndLabelModel(bGReadingsAfterLunch, poResult.BgDistribution.AfterLunch.TotalBGAmount);
            poResult.BgDistribution.BGReadingsAfterDinner = new cDecimalAndLabelModel(bGReadingsAfterDinner, poResult.BgDistribution.AfterDinner.TotalBGAmount);
            poResult.BgDistribution.LowestReading = mdMinValue;
            poResult.BgDistribution.HighestReading = mdMaxValue;
        }

        /// <summary>
        /// Percentages are set for every period before any within-period list is built.
        /// </summary>
        public void SetLabelTexts(cStatisticsResult poResult)
        {
            poResult.BgDistribution.AllDay.SetPercentagesToDistributionList();
            poResult.BgDistribution.NightTime.SetPercentagesToDistributionList();
            poResult.BgDistribution.BeforeBreakfast.SetPercentagesToDistributionList();
            poResult.BgDistribution.AfterBreakfast.SetPercentagesToDistributionList();
            poResult.BgDistribution.BeforeLunch.SetPercentagesToDistributionList();
            poResult.BgDistribution.AfterLunch.SetPercentagesToDistributionList();
            poResult.BgDistribution.BeforeDinner.SetPercentagesToDistributionList();
            poResult.BgDistribution.AfterDinner.SetPercentagesToDistributionList();

            poResult.BgDistribution.BeforeDinner.SetPercentagesToDistributionList();
            poResult.BgDistribution.AfterDinner.SetPercentagesToDistributionList();
            poResult.BgDistribution.BeforeLunch.SetPercentagesToDistributionList();
            poResult.BgDistribution.AfterLunch.SetPercentagesToDistributionList();

            poResult.BgDistribution.AllDay.SetDistributionWithinPeriodLists();
            poResult.BgDistribution.NightTime.SetDistributionWithinPeriodLists();
            poResult.BgDistribution.BeforeBreakfast.SetDistributionWithinPeriodLists();
            poResult.BgDistribution.AfterBreakfast.SetDistributionWithinPeriodLists();
            poResult.BgDistribution.BeforeLunch.SetDistributionWithinPeriodLists();
            poResult.BgDistribution.AfterLunch.SetDistributionWithinPeriodLists();
            poResult.BgDistribution.BeforeDinner.SetDistributionWithinPeriodLists();
            poResult.BgDistribution.AfterDinner.SetDistributionWithinPeriodLists();

            poResult.BgDistribution.BeforeDinner.SetDistributionWithinPeriodLists();
            poResult.BgDistribution.AfterDinner.SetDistributionWithinPeriodLists();
            poResult.BgDistribution.BeforeLunch.SetDistributionWithinPeriodLists();
            poResult.BgDistribution.AfterLunch.SetDistributionWithinPeriodLists();
        }
    }
}
