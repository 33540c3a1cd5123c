namespace Valrolin.mylife.Core.Common
{
    /// <summary>
    /// Glucose axis of the charts: Automatic ends at 400 mg/dL (22 mmol/L), Individual at
    /// 600 mg/dL (33 mmol/L). Stored as int in the preferences.
    /// </summary>
    public enum eChartScaling
    {
        Automatic = 0,
        Individual = 1
    }
}
