namespace Valrolin.mylife.Core.Common.Date
{
    /// <summary>
    /// The intervals offered by the date range controls, in the order they are listed.
    /// </summary>
    public enum ePredefinedDateInterval
    {
        Today,
        Yesterday,
        WholeDay,
        WholeWeek,
        WholeMonth,
        SevenDays,
        TwoWeeks,
        OneMonth,
        TwoMonths,
        ThreeMonths,
        SixMonths,
        OneYear,
        PeriodIsGreaterThanAYear
    }
}
