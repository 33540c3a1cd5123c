/*
 * Builds insulin statistics for an inclusive range of days from pump events fed one at a time
 * through ProcessEvent, then writes them into a cStatisticsResult. Bolus events add to per-day
 * bolus sums and to counters for bolus type, calculator use and cancellation. Basal-rate and
 * manual basal events are only collected per day, and FillResult turns them into daily basal
 * doses. FillResult adds basal and bolus per day into totals and copies counters and averages into
 * the result. SetLabelTexts then reads those filled lists to label the daily bars, so it must run
 * after FillResult. Events dated outside the range are logged and left out of the per-day values,
 * though their counters still change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Core.AppLanguage;
using Valrolin.mylife.Core.Common;
using Valrolin.mylife.Core.Logging;
using NodaTime;

namespace Valrolin.mylife.Client.Services.Reports
{
  public class cBolusBasalRatePerDayCalculator : iBolusBasalValueCalculator
  {
    /// <summary>
    /// Untranslated labels for the count statistics, unlike the average texts, which
    /// FillAverageProperties fetches through MylifeTranslationDesigner.
    /// </summary>
    public const string STATISTIC_LABEL_MEAL_BOLUS = "Meal bolus";
    public const string STATISTIC_LABEL_CORRECTION_BOLI = "Correction boli";
    public const string STATISTIC_LABEL_CORRECTION_BOLUS = "Combined bolus";
    public const string STATISTIC_LABEL_ANALOG_TO_CALCULATOR = "Analog to Calculator";
    public const string STATISTIC_LABEL_INCREASED_TO_CALCULATOR = "Increased to Calculator";
    public const string STATISTIC_LABEL_DECREASED_TO_CALCULATOR = "Decreased to Calculator";
    private readonly cDateTimeService moDateTimeService;
    /// <summary>
    /// Raw basal events per local day; they are converted to a daily dose only in FillResult, so
    /// late events need no reordering.
    /// </summary>
    private readonly Dictionary<LocalDate, List<cEventBasalRate>> mhBasalValues;
    private readonly Dictionary<LocalDate, decimal> mhBolusValues;
    /// <summary>
    /// Starts at zero for each day and is filled only by FillResult, as basal dose plus bolus sum;
    /// a second FillResult call would add both again.
    /// </summary>
    private readonly Dictionary<LocalDate, decimal> mdicTotalInsulinAmount;
    private decimal mdMealCorrectionBolusAmountInsulin;
    /// <summary>
    /// Counts every bolus whose type is not Unspecified, including correction-only ones, not just
    /// meal boli.
    /// </summary>
    private int miMealBolusTotalCount;
    private int miAmountMealBolus;
    private int miAmountCombinedBolus;
    private int miAmountCorrectionBolus;
    private int miCalculatedAmount;
    private int miAmountCalculatorOverwritten;
    private int miAmountBolusAnalogCalculator;
    private int miAmountBolusIncreasedToCalculater;
    private int miAmoundBolusDecreasedToCalculater;
    private int miTemporaryBasalChangesCount;
    private int miCancelledBolusAmount;
    /// <summary>
    /// Double so that the per-day average in FillResult is a floating division; it counts every
    /// bolus, including those outside the date range.
    /// </summary>
    private double mdTotalBoliCount;
    /// <summary>
    /// Left at its default of zero and incremented once per day in the constructor; an empty range
    /// leaves it zero, and the final division then gives NaN or infinity.
    /// </summary>
    private double mdTotalDays;

    public cBolusBasalRatePerDayCalculator(cDateTimeService poDateTimeService, LocalDate pdtLowerInclusiveDateRange, LocalDate pdtUpperInclusiveDateRange)
    {
      moDateTimeService = poDateTimeService;
      mhBasalValues = new Dictionary<LocalDate, List<cEventBasalRate>>();
      mhBolusValues = new Dictionary<LocalDate, decimal>();
      mdicTotalInsulinAmount = new Dictionary<LocalDate, decimal>();
      miAmountCombinedBolus = 0;
      miAmountCorrectionBolus = 0;
      miAmountMealBolus = 0;
      miMealBolusTotalCount = 0;
      mdMealCorrectionBolusAmountInsulin = 0;
      miAmountCalculatorOverwritten = 0;
      miAmountBolusAnalogCalculator = 0;
      miAmountBolusIncreasedToCalculater = 0;
      miAmoundBolusDecreasedToCalculater = 0;
      miCalculatedAmount = 0;
      miTemporaryBasalChangesCount = 0;
      mdTotalBoliCount = 0.0d;

      // Seeds one key per day in both bounds, e.g. the 1st to the 7th gives 7 keys and mdTotalDays
      // 7; days without events still count toward averages.
      for (LocalDate loCurrentDate = pdtLowerInclusiveDateRange; loCurrentDate <= pdtUpperInclusiveDateRange; loCurrentDate = loCurrentDate.PlusDays(1))
      {
        mdTotalDays++;
        mhBasalValues.Add(loCurrentDate, new List<cEventBasalRate>());
        mhBolusValues.Add(loCurrentDate, decimal.Zero);
        mdicTotalInsulinAmount.Add(loCurrentDate, decimal.Zero);
      }
    }

    public void ProcessEvent(cEvent poEvent)
    {
      // The event type id picks the cast, so the id and the runtime class must match or the cast
      // throws; other types are ignored.
      switch (poEvent.EventTypeId)
      {
        case (int)eEventType.Bolus:
          ProcessBolusEvent((cEventBolus)poEvent);
          break;
        case (int)eEventType.CombinedBolus:
          ProcessCombinedBolusEvent((cEventCombinedBolus)poEvent);
          break;
        case (int)eEventType.ExtendedBolus:
          ProcessExtendBolusEvent((cEventExtendedBolus)poEvent);
          break;
        case (int)eEventType.Basal:
          {
            var loBasal = (cEventBasal)poEvent;

            // A manual basal injection is wrapped as a rate flagged IsManualInjected, so it shares
            // the per-day list but GetBasalDailyDose adds its value as a plain amount instead of
            // weighting it by time.
            var loBasalRate = new cEventBasalRate(loBasal.Basal, true)
            {
              EventDateTime = loBasal.EventDateTime,
              EventId = loBasal.EventId,
              IsManualInjected = true
            };

            ProcessBasalEvent(loBasalRate);
            break;
          }
        case (int)eEventType.BasalRate:
          var loBasalRate1 = (cEventBasalRate)poEvent;
          // Temporary rates are counted here but still enter the daily dose like any other rate.
          if (loBasalRate1.IsTemporary)
          {
            miTemporaryBasalChangesCount++;
          }

          ProcessBasalEvent(loBasalRate1);
          break;
      }
    }

    private void ProcessBolusEvent(cEventBolus poBolusEvent)
    {
      if (poBolusEvent.Calculated)
      {
        // The calculator outcome compares the suggested amount with the delivered one, e.g. a
        // suggestion of 4 and a delivery of 5 counts as increased.
        if (poBolusEvent.CalculatedAmountOfBolus < poBolusEvent.AmountOfBolus)
        {
          miAmountCalculatorOverwritten++;
          miAmountBolusIncreasedToCalculater++;
        }
        else if (poBolusEvent.CalculatedAmountOfBolus > poBolusEvent.AmountOfBolus)
        {
          miAmountCalculatorOverwritten++;
          miAmoundBolusDecreasedToCalculater++;
        }
        else
        {
          miAmountBolusAnalogCalculator++;
        }
      }

      // Cancelled plain boli count only when typed; extended and combined boli count whenever they
      // are cancelled.
      if (poBolusEvent.Cancelled && poBolusEvent.BolusType != eBolusType.Unspecified)
      {
        miCancelledBolusAmount++;
      }

      ProcessBolus(
        moDateTimeService.GetAsLocalDateTime(poBolusEvent.EventDateTime).Date,
        poBolusEvent.AmountOfBolus,
        poBolusEvent.BolusType,
        poBolusEvent.Calculated);
    }

    private void ProcessExtendBolusEvent(cEventExtendedBolus poExtendedBolusEvent)
    {
      ProcessBolus(
        moDateTimeService.GetAsLocalDateTime(poExtendedBolusEvent.EventDateTime).Date,
        poExtendedBolusEvent.AmountOfBolus,
        poExtendedBolusEvent.BolusType,
        poExtendedBolusEvent.Calculated);

      if (poExtendedBolusEvent.Cancelled)
      {
        miCancelledBolusAmount++;
      }

      return;
    }

    private void ProcessCombinedBolusEvent(cEventCombinedBolus poCombinedBolusEvent)
    {
      var ldecAmountOfBolus = new decimal();
      // A combined bolus contributes its immediate and extended parts together, e.g. 2 + 3 = 5
      // units to that day.
      ldecAmountOfBolus = poCombinedBolusEvent.AmountOfBolusImmediate + poCombinedBolusEvent.AmountOfBolus;

      ProcessBolus(
        moDateTimeService.GetAsLocalDateTime(poCombinedBolusEvent.EventDateTime).Date,
        ldecAmountOfBolus,
        poCombinedBolusEvent.BolusType,
        poCombinedBolusEvent.Calculated);

      if (poCombinedBolusEvent.Calculated)
      {
        // Uses SumOfBolus against the suggestion, with the operands in the reverse order to
        // ProcessBolusEvent but the same meaning: delivered below the suggestion counts as
        // decreased.
        if (poCombinedBolusEvent.SumOfBolus < poCombinedBolusEvent.CalculatedAmountOfBolus)
        {
          miAmountCalculatorOverwritten++;
          miAmoundBolusDecreasedToCalculater++;
        }
        else if (poCombinedBolusEvent.SumOfBolus > poCombinedBolusEvent.CalculatedAmountOfBolus)
        {
          miAmountCalculatorOverwritten++;
          miAmountBolusIncreasedToCalculater++;
        }
        else
        {
          miAmountBolusAnalogCalculator++;
        }
      }

      if (poCombinedBolusEvent.Cancelled)
      {
        miCancelledBolusAmount++;
      }

      return;
    }

    private void ProcessBasalEvent(cEventBasalRate poBasalEvent)
    {
      try
      {
        var ldtEventDate = moDateTimeService.GetAsLocalDateTime(poBasalEvent.EventDateTime).Date;
        // A basal event whose local date falls outside the seeded range is logged rather than
        // added, so it never reaches a daily dose.
        if (mhBasalValues.ContainsKey(ldtEventDate))
        {
          mhBasalValues[ldtEventDate].Add(poBasalEvent);
        }
        else
        {
          aLogger.LogError(this, "Basal rate for date " + ldtEventDate.Day + "." + ldtEventDate.Month + "." + ldtEventDate.Year + "could not be inserted into dictionary of basal values during stats calculation.");
        }
      }
      catch (Exception ex)
      {
        aLogger.LogException(this, ex);
      }

      return;
    }

    private void ProcessBasalEvent(cEventBasal poBasal)
    {
      try
      {
        var ldtEventDate = moDateTimeService.GetAsLocalDateTime(poBasal.EventDateTime).Date;
      }
      catch (Exception ex)
      {
        aLogger.LogException(this, ex);
      }

      return;
    }

    private void ProcessBolus(LocalDate poDate, decimal pdInsulinAmount, eBolusType peBolusType, bool pbCalculated)
    {
      // Shared by all three bolus kinds: the counters change before the date check, so boli
      // outside the range still count.
      mdTotalBoliCount++;
      if (peBolusType == eBolusType.Correction)
      {
        miAmountCorrectionBolus++;
      }
      else if (peBolusType == eBolusType.Meal)
      {
        miAmountMealBolus++;
      }
      else if (peBolusType == eBolusType.MealWithCorrection)
      {
        miAmountCombinedBolus++;
      }

      // Any typed bolus, including correction-only, adds its insulin to the total shown as the
      // meal bolus amount.
      if (peBolusType != eBolusType.Unspecified)
      {
        miMealBolusTotalCount++;
        mdMealCorrectionBolusAmountInsulin += pdInsulinAmount;
      }

      if (pbCalculated)
      {
        miCalculatedAmount++;
      }

      try
      {
        // Only seeded dates get the amount; the indexer would throw for a missing key, so the
        // check keeps out-of-range boli from raising.
        if (mhBolusValues.ContainsKey(poDate))
        {
          mhBolusValues[poDate] += pdInsulinAmount;
        }
        else
        {
          aLogger.LogError(this, "Could not add insulinAmount for date " + poDate.Day + "." + poDate.Month + "." + poDate.Year + " inside calculation of bolus basalrate statistics.");
        }
      }
      catch (Exception ex)
      {
        aLogger.LogException(this, ex);
      }

      return;
    }

    public void SetLabelTexts(cStatisticsResult poResult)
    {
      SetLabelTextToPercent(poResult);
    }

    public void FillResult(cStatisticsResult poResult)
    {
      // A day without basal events gets a zero dose, so BasalPerDay holds one entry per seeded
      // day, aligned with BolusPerDay.
      foreach (KeyValuePair<LocalDate, List<cEventBasalRate>> leBasalValuePair in mhBasalValues)
      {
        var leBasalDailyDose = GetBasalDailyDose(leBasalValuePair.Value);
        if (leBasalDailyDose == null)
        {
          leBasalDailyDose = new cDecimalToDateMap(leBasalValuePair.Key, decimal.Zero);
        }
        poResult.BasalPerDay.Add(leBasalDailyDose);
        mdicTotalInsulinAmount[leBasalValuePair.Key] += leBasalDailyDose.Value;
      }

      foreach (KeyValuePair<LocalDate, decimal> leBolusValuePair in mhBolusValues)
      {
        poResult.BolusPerDay.Add(new cDecimalToDateMap(leBolusValuePair.Key, leBolusValuePair.Value));
        mdicTotalInsulinAmount[leBolusValuePair.Key] += leBolusValuePair.Value;
      }

      foreach (KeyValuePair<LocalDate, decimal> kvp in mdicTotalInsulinAmount)
      {
        poResult.TotalInsulinAmountPerDay.Add(new cDecimalToDateMap(kvp.Key, kvp.Value));
      }

      // Each statistic is added only when its count is positive, so charts get no zero slices.
      if (miAmountMealBolus > 0)
      {
        poResult.MealBoliStatistics.Add(new cDecimalAndLabelModel(STATISTIC_LABEL_MEAL_BOLUS, miAmountMealBolus, (int)enmMealStatisticType.MealBolus));
      }

      if (miAmountCorrectionBolus > 0)
      {
        poResult.MealBoliStatistics.Add(new cDecimalAndLabelModel(STATISTIC_LABEL_CORRECTION_BOLI, miAmountCorrectionBolus, (int)enmMealStatisticType.CorrectionBolus));
      }

      if (miAmountCombinedBolus > 0)
      {
        poResult.MealBoliStatistics.Add(new cDecimalAndLabelModel(STATISTIC_LABEL_CORRECTION_BOLUS, miAmountCombinedBolus, (int)enmMealStatisticType.CombindedBolus));
      }

      if (miAmountBolusAnalogCalculator > 0)
      {
        // The third arguments 0, 2 and 1 are ids passed as they stand, separate from
        // enmMealStatisticType.
        poResult.CalculatorOverwritesStatistics.Add(new cDecimalAndLabelModel(STATISTIC_LABEL_ANALOG_TO_CALCULATOR, miAmountBolusAnalogCalculator, 0));
      }

      if (miAmountBolusIncreasedToCalculater > 0)
      {
        poResult.CalculatorOverwritesStatistics.Add(new cDecimalAndLabelModel(STATISTIC_LABEL_INCREASED_TO_CALCULATOR, miAmountBolusIncreasedToCalculater, 2));
      }

      if (miAmoundBolusDecreasedToCalculater > 0)
      {
        poResult.CalculatorOverwritesStatistics.Add(new cDecimalAndLabelModel(STATISTIC_LABEL_DECREASED_TO_CALCULATOR, miAmoundBolusDecreasedToCalculater, 1));
      }

      poResult.CancelledBolusCount = miCancelledBolusAmount;
      poResult.MealBolusCount = miMealBolusTotalCount;
      poResult.MealBolusInsulinAmount = mdMealCorrectionBolusAmountInsulin;
      poResult.TemporaryBasalChangesCount = miTemporaryBasalChangesCount;
      poResult.CalculatorOverwrittenCount = miAmountCalculatorOverwritten;
      poResult.CalculatedBolusAmount = miCalculatedAmount;
      // Share of calculated boli that were changed, rounded to a whole percent, e.g. 2 of 8 gives
      // 25; zero calculated boli gives 0.
      poResult.CalculatedBolusOverwrittenPct = GetPercentage(miCalculatedAmount, miAmountCalculatorOverwritten);

      // Reads the lists filled above, so it must come after them.
      FillAverageProperties(poResult);

      // Example: 10 boli over 7 days gives 1.428…, rounded to 1.4.
      poResult.AverageBoliReadingsPerDay = Math.Round(mdTotalBoliCount / mdTotalDays, 1);
    }

    private static void FillAverageProperties(cStatisticsResult poResult)
    {
      const int RoundTo = 2;

      string lsTotalInsulinText = MylifeTranslationDesigner.GetString("TotalInsulin");
      string lsAverageBasalText = MylifeTranslationDesigner.GetString("BasalRatePct");
      string lsAverageBolusText = MylifeTranslationDesigner.GetString("BolusPct");

      // Averages cover every seeded day, zero days included, and are rounded to two decimals.
      var ldecAverageTotalInsulin = GetAverage(poResult.TotalInsulinAmountPerDay.Select(x => x.Value).ToArray(), RoundTo);
      var ldecAverageBasalInsulin = GetAverage(poResult.BasalPerDay.Select(x => x.Value).ToArray(), RoundTo);
      var ldecAverageBolusInsulin = GetAverage(poResult.BolusPerDay.Select(x => x.Value).ToArray(), RoundTo);

      poResult.AverageDailyBasalInsulin = new cDecimalAndLabelModel(lsAverageBasalText, ldecAverageBasalInsulin);
      poResult.AverageDailyBolusInsulin = new cDecimalAndLabelModel(lsAverageBolusText, ldecAverageBolusInsulin);

      // Basal percent is rounded to a whole number and bolus percent is derived as the rest, so
      // the two always add up to 100, e.g. total 40 and basal 18 give 45% and 55%.
      decimal ldecBasalPercentage = GetPercentage(ldecAverageTotalInsulin, ldecAverageBasalInsulin);
      decimal ldecBolusPercentage = 0;
      // With no insulin at all the bolus percentage stays 0 and the total gets no display text.
      if (ldecAverageTotalInsulin > decimal.Zero)
      {
        ldecBolusPercentage = 100 - ldecBasalPercentage;
        poResult.AverageDailyTotalInsulin = new cDecimalAndLabelModel(lsTotalInsulinText, ldecAverageTotalInsulin, ldecAverageTotalInsulin.ToString());
      }
      else
      {
        poResult.AverageDailyTotalInsulin = new cDecimalAndLabelModel(lsTotalInsulinText, decimal.Zero);
      }

      // A percentage text with a % sign is attached only when the value is positive; otherwise a
      // bare zero model is set.
      if (ldecBasalPercentage > decimal.Zero)
      {
        poResult.AverageDailyBasalInsulinPct = new cDecimalAndLabelModel(lsAverageBasalText, ldecBasalPercentage, ldecBasalPercentage + "%");
      }
      else
      {
        poResult.AverageDailyBasalInsulinPct = new cDecimalAndLabelModel(lsAverageBasalText, decimal.Zero);
      }

      if (ldecBolusPercentage > decimal.Zero)
      {
        poResult.AverageDailyBolusInsulinPct = new cDecimalAndLabelModel(lsAverageBolusText, ldecBolusPercentage, ldecBolusPercentage + "%");
      }
      else
      {
        poResult.AverageDailyBolusInsulinPct = new cDecimalAndLabelModel(lsAverageBolusText, decimal.Zero);
      }
    }

    /// <summary>
    /// For the given labels BasalRatePerDay and BolusPerDay all values which are bigger than 19,5 are changed to their percentage values
    /// </summary>
    public void SetLabelTextToPercent(cStatisticsResult poResult)
    {
      // Walks each day's total and labels the matching bolus and basal bars for that date; days
      // with zero total are skipped, which also avoids a zero divisor.
      foreach (var loTotalInsulinAmount in poResult.TotalInsulinAmountPerDay)
      {
        if (loTotalInsulinAmount.Value == decimal.Zero)
        {
          continue;
        }

        bool lbIsCalculated = false;
        decimal ldecPercentageValue = 0;
        int liIndex = 0;

        liIndex = poResult.BolusPerDay.FindIndex(delegate (cDecimalToDateMap loBolus) { return loBolus.Date == loTotalInsulinAmount.Date; });
        if (liIndex >= 0)
        {
          ldecPercentageValue = GetPercentage(loTotalInsulinAmount.Value, poResult.BolusPerDay.ElementAt(liIndex).Value);

          // Percent texts appear only from 10% up, so small bars stay unlabelled; the day's total
          // insulin still goes on the bolus bar whenever its share is above zero.
          if (ldecPercentageValue >= 10)
          {
            poResult.BolusPerDay.ElementAt(liIndex).Label = ldecPercentageValue + " %";
          }

          if (ldecPercentageValue > decimal.Zero)
          {
            lbIsCalculated = true;
            poResult.BolusPerDay.ElementAt(liIndex).AdditionalLabel = string.Format(MylifeTranslationDesigner.GetString("InsulinAmountWithUnit"), loTotalInsulinAmount.Value.ToString());
          }
        }

        liIndex = poResult.BasalPerDay.FindIndex(delegate (cDecimalToDateMap loBasal) { return loBasal.Date == loTotalInsulinAmount.Date; });
        if (liIndex >= 0)
        {
          ldecPercentageValue = GetPercentage(loTotalInsulinAmount.Value, poResult.BasalPerDay.ElementAt(liIndex).Value);

          // Example: total 30 with bolus 2 and basal 28 gives 7% (no text, but the total on the
          // bolus bar) and 93% on the basal bar, whose extra label is then cleared so the total
          // appears only once per day.
          if (ldecPercentageValue >= 10)
          {
            poResult.BasalPerDay.ElementAt(liIndex).Label = ldecPercentageValue + " %";
            if (lbIsCalculated)
            {
              poResult.BasalPerDay.ElementAt(liIndex).AdditionalLabel = "";
            }
            else
            {
              poResult.BasalPerDay.ElementAt(liIndex).AdditionalLabel = string.Format(MylifeTranslationDesigner.GetString("InsulinAmountWithUnit"), loTotalInsulinAmount.Value.ToString());
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns zero for a zero total because decimal division by zero would throw; example 18 of 40
    /// gives 45 with the default rounding to whole percent.
    /// </summary>
    private static decimal GetPercentage(decimal pdTotalValue, decimal pdProportionalValue, int piRoundTo = 0)
    {
      if (pdTotalValue == decimal.Zero)
      {
        return decimal.Zero;
      }

      return Math.Round((pdProportionalValue / pdTotalValue) * 100, piRoundTo);
    }

    /// <summary>
    /// Null or empty input gives zero instead of dividing by a zero count.
    /// </summary>
    private static decimal GetAverage(decimal[] pdValue, int piRoundto = 0)
    {
      if (pdValue == null || pdValue.Length == 0)
      {
        return decimal.Zero;
      }

      var ldSum = pdValue.Sum();
      var ldTotalCount = pdValue.Length;

      return Math.Round(ldSum / ldTotalCount, piRoundto);
    }

    /// <summary>
    /// Integrates a day's rate events: each automatic rate is weighted by the time until the next
    /// later rate, and the latest one runs until the next local midnight. Example: 1.0 from 00:00
    /// and 0.5 from 12:00 give 12 h × 0.5 + 12 h × 1.0 = 18 units. Only the time after each event
    /// is counted, and manual amounts are then added unchanged.
    /// </summary>
    private cDecimalToDateMap GetBasalDailyDose(List<cEventBasalRate> pcolBasalRatesOneDay, int piRoundTo = 2)
    {
      if (pcolBasalRatesOneDay == null || pcolBasalRatesOneDay.Count == 0)
      {
        return null;
      }
      
      LocalDateTime ldtTomorrowMidnight;
      decimal ldecTicksDifference = 0;
      decimal ldecSum = 0;
      decimal ldecSumManual = 0;

      var lbFirstSortedEntry = true;
      // Placeholder start value only; the first sorted automatic rate replaces it, and with no
      // automatic rates the time-weighted sum stays zero.
      System.DateTime ldtNow = DateTime.Now.Date;
      NodaTime.Instant loNextEventTime = NodaTime.Instant.FromDateTimeUtc(ldtNow.ToUniversalTime());
      decimal ldecAverageDailyDose = 0;

      // Descending order lets each step know the following event's time, carried in
      // loNextEventTime.
      var lcorderedBasalRates = pcolBasalRatesOneDay.OrderByDescending(x => x.EventDateTime);
      foreach (var leBasalRate in lcorderedBasalRates.Where(e => e.IsManualInjected == false))
      {
        if (lbFirstSortedEntry)
        {
          lbFirstSortedEntry = false;
          // The latest event's local date plus one day, taken at the start of that day, closes the
          // last rate's span.
          ldtTomorrowMidnight = moDateTimeService.GetAsLocalDateTime(leBasalRate.EventDateTime).PlusDays(1);
          loNextEventTime = moDateTimeService.AtStartOfTheDay(ldtTomorrowMidnight.Date);
        }

        ldecTicksDifference = loNextEventTime.ToUnixTimeTicks() - leBasalRate.EventDateTime.ToUnixTimeTicks();
        ldecSum += ldecTicksDifference * leBasalRate.BasalRate;

        loNextEventTime = leBasalRate.EventDateTime;
      }

      foreach (var leRateManual in lcorderedBasalRates.Where(e => e.IsManualInjected))
      {
        ldecSumManual += leRateManual.BasalRate;
      }

      // NodaTime ticks are 100 ns, so one hour is 36,000,000,000 ticks and the sum becomes rate
      // times hours.
      ldecAverageDailyDose = Math.Round(ldecSum / 36000000000, piRoundTo);

      // The date comes from the latest entry of any kind, so a day with only manual injections
      // still gets its own date.
      var ldateObject = moDateTimeService.GetAsLocalDateTime(lcorderedBasalRates.First().EventDateTime).Date;

      ldecAverageDailyDose += ldecSumManual;
      return new cDecimalToDateMap(ldateObject, ldecAverageDailyDose);
    }

    /// <summary>
    /// The numeric values are passed with the meal statistics to identify their slice.
    /// </summary>
    public enum enmMealStatisticType
    {
      MealBolus = 0,
      CombindedBolus = 1,
      CorrectionBolus = 2,
    }
  }
}
