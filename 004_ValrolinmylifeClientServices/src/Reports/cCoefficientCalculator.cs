/*
 * Sets the blood glucose coefficient of variation as standard deviation over mean times 100,
 * rounded to one decimal; a zero mean gives 0. The other two methods do nothing.
 */
using System;

namespace Valrolin.mylife.Client.Services.Reports
{
  public class cCoefficientCalculator : iCoefficientCalculator
  {
    public void ProcessEvent(cStatisticsResult poResult)
    {
    }

    public void FillResult(cStatisticsResult poResult)
    {
      decimal ldecResult = 0;

      if (poResult.BgAverageValue != decimal.Zero)
      {
        ldecResult = (poResult.BgStandardDeviation / poResult.BgAverageValue) * 100.0m;
      }

      poResult.CoefficientOfVariation = Math.Round(ldecResult, 1);
    }

    public void SetLabelTexts(cStatisticsResult poResult)
    {
    }
  }
}
