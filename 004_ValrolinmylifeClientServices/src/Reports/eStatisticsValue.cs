/*
 * eStatisticsValue names the statistics a report can ask for, and OverwrittenCalculator lists
 * three calculator choices.
 */
namespace Valrolin.mylife.Client.Services.Reports
{
    /// <summary>
    /// The numbers are explicit and have gaps (0-6, 13, 20, 30, 40-45, 90), and the declared order
    /// is not the numeric order, so code must not assume the values are consecutive.
    /// </summary>
    public enum eStatisticsValue
    {
        BgReadingsCount = 0,
        BgAverageReadingsPerDay = 1,
        BgAverageValue = 2,
        BgRanges = 3,
        BgStdDev = 4,
        CarbPerDay = 5,
        AGPRanges = 6,
        BgDistribution = 30,
        BGMedianMiddlePerHour = 40,
        HbA1c = 41,
        CoefficientOfVariation = 42,
        NumberOfDays = 43,
        TimeCGMActive = 44,
        GMI = 45,
        BolusBasalRatePerDay = 20,
        BolusBasalManuallyPerDay = 13,
        Quartile = 90
    }

    public enum OverwrittenCalculator
    {
        AnalogCalculator,
        Decreased,
        Increased
    }
}
