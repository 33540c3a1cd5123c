/*
 * Contract for per-reading statistics. Each reading is passed to ProcessEvent, then FillResult
 * writes the totals onto a result.
 */
using Valrolin.mylife.Client.Entities.Event;

namespace Valrolin.mylife.Client.Services.Reports
{
    internal interface iBgCalculator
    {
        void ProcessEvent(cEventBg poBgEvent);
        void FillResult(cStatisticsResult poResult);
        void SetLabelTexts(cStatisticsResult poResult);
    }
}
