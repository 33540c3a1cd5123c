/*
 * Selects whether values are summarised by their mean or their median.
 */
namespace Valrolin.mylife.Core.Common.Tools
{
    public enum eAverageOrMedian
    {
        Average,
        Median
    }
}
