/*
 * Internal calculator contract that takes cEvent items through ProcessEvent and writes into a
 * cStatisticsResult through FillResult and SetLabelTexts.
 */
using Valrolin.mylife.Client.Entities.Event;

namespace Valrolin.mylife.Client.Services.Reports
{
    interface iBolusBasalValueCalculator
    {
        void ProcessEvent(cEvent poBgEvent);

        void FillResult(cStatisticsResult poResult);

        void SetLabelTexts(cStatisticsResult poResult);

    }
}
