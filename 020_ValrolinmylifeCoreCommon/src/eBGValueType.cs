namespace Valrolin.mylife.Core.Common
{
    /// <summary>
    /// Kind of a blood glucose reading; stored as int with the event (meters send LO/HI readings).
    /// </summary>
    public enum eBGValueType
    {
        Unknown = 0,
        Low = 1,
        High = 2,
        GlucoseConcentrationInMGDL = 3
    }
}
