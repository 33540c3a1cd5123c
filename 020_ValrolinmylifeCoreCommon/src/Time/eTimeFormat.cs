namespace Valrolin.mylife.Core.Common.Time
{
    /// <summary>
    /// Stored as its number in the user preferences, so keep the numbers fixed.
    /// </summary>
    public enum eTimeFormat
    {
        Format24 = 0,
        AmPm = 1
    }
}
