namespace Valrolin.mylife.Client.CommonUI.Converter
{
    /// <summary>
    /// Day-by-day view choices; TimeRange is 0 and SelectedDay is explicitly 2.
    /// </summary>
    public enum eDayByDaySelectedView
    {
        TimeRange,
        SelectedDay = 2
    }
}
