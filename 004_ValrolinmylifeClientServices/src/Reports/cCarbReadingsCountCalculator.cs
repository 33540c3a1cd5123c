/*
 * Sums food carbohydrate per local day over an inclusive date range, in BE or in carb units by the
 * preferred nutrition unit, and reports the daily mean rounded to a whole number as text. The
 * constructor seeds every day with zero, so days without food lower the average.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Core.Common;
using NodaTime;

namespace Valrolin.mylife.Client.Services.Reports
{
  public class cCarbReadingsCountCalculator : iCarbCalculator
  {
    private readonly cDateTimeService moDateTimeService;
    private readonly Dictionary<LocalDate, decimal> mdicCarbPerDay;
    private readonly eNutritionUnit mePreferredNutritionUnit;

    public cCarbReadingsCountCalculator(cDateTimeService poDateTimeService, LocalDate pdtInclusiveLower, LocalDate pdtInclusiveUpper, eNutritionUnit pePreferredNutritionUnit)
    {
      mePreferredNutritionUnit = pePreferredNutritionUnit;
      moDateTimeService = poDateTimeService;
      mdicCarbPerDay = new Dictionary<LocalDate, decimal>();
      for (LocalDate loCurrentDate = pdtInclusiveLower; loCurrentDate <= pdtInclusiveUpper; loCurrentDate = loCurrentDate.PlusDays(1))
      {
        mdicCarbPerDay.Add(loCurrentDate, 0);
      }
    }

    public void ProcessEvent(cEventCarb poEvent)
    {
      if (poEvent.EventTypeId == (int)eEventType.Food)
      {
        try
        {
          if (mePreferredNutritionUnit == eNutritionUnit.BE)
          {
            // A date outside the seeded range makes the indexer throw KeyNotFoundException, which
            // is caught and only written to the console.
            mdicCarbPerDay[moDateTimeService.GetAsLocalDateTime(poEvent.EventDateTime).Date] += poEvent.Value.AsBE;
          }
          else
          {
            mdicCarbPerDay[moDateTimeService.GetAsLocalDateTime(poEvent.EventDateTime).Date] += poEvent.Value.AsCarb;
          }
        }
        catch (Exception ex)
        {
          Console.WriteLine("Exception in cCarbReadingsCountCalculator.ProcessEvent: " + ex.Message);
        }
      }
      return;
    }

    public void SetLabelTexts(cStatisticsResult poResult)
    {
    }

    public void FillResult(cStatisticsResult poResult)
    {
      // No keys exist only when the upper bound precedes the lower one.
      if (!mdicCarbPerDay.Any())
      {
        poResult.AverageCarbPerDay = "0";
        return;
      }

      // Example: three days with 120, 0 and 90 give 210 / 3 = 70.
      decimal ldecAverageEntriesPerDay = mdicCarbPerDay.Sum(d => d.Value) / mdicCarbPerDay.Count;

      poResult.AverageCarbPerDay = Math.Round(ldecAverageEntriesPerDay, 0).ToString();
    }
  }
}
