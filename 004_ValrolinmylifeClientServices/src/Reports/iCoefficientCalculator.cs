/*
 * Internal calculator contract whose ProcessEvent takes a cStatisticsResult rather than an event,
 * and which also fills that result and its label texts.
 */
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Client.Entities.Event;


namespace Valrolin.mylife.Client.Services.Reports
{
    internal interface iCoefficientCalculator
    {
        void FillResult(cStatisticsResult poResult);
        void ProcessEvent(cStatisticsResult poResult);
        void SetLabelTexts(cStatisticsResult poResult);
    }
}
