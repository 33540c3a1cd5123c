/*
 * Direction an indicator moved between the previous and current period, or Unknown.
 */
namespace Valrolin.mylife.Client.Report.Code
{
    public enum eDiabetesIndicatorChange
    {
        Unknown,
        Worsened,
        NoChange,
        Improved
    }
}
