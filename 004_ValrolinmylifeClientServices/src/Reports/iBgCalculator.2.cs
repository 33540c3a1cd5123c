using Valrolin.mylife.Client.Entities.Event;

namespace Valrolin.mylife.Client.Services.Reports
{
    interface iBgCalculator
    {
        /// <summary>
        /// Called once per blood glucose event before FillResult writes totals into the result.
        /// </summary>
        void ProcessEvent(cEventBg poBgEvent);

        void FillResult(cStatisticsResult poResult);

        void SetLabelTexts(cStatisticsResult poResult);

    }
}
