/*
 * Public calculator contract that takes cEventText items through ProcessEvent and writes its
 * values and labels into a cStatisticsResult.
 */
using Valrolin.mylife.Client.Entities.Event;

namespace Valrolin.mylife.Client.Services.Reports
{
    public interface iTextEventCalculator
    {
        void ProcessEvent(cEventText poEvent);

        void SetLabelTexts(cStatisticsResult poResult);

        void FillResult(cStatisticsResult poResult);
    }
}
