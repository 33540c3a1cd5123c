/*
 * Internal calculator contract that takes cEventDecimal items through ProcessEvent and writes its
 * values and labels into a cStatisticsResult.
 */
using Valrolin.mylife.Client.Entities.Event;

namespace Valrolin.mylife.Client.Services.Reports
{
    interface iDecimalValCalculator
    {
        void ProcessEvent(cEventDecimal poEvent);
        void SetLabelTexts(cStatisticsResult poResult);
        void FillResult(cStatisticsResult poResult);
    }
}
