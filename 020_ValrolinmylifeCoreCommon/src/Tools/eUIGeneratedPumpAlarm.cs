namespace Valrolin.mylife.Core.Common.Tools
{
    /// <summary>
    /// Alarm codes that the program itself writes into a pump's text events.
    /// </summary>
    public enum eUIGeneratedPumpAlarm
    {
        EventReset
    }
}
