/*
 * Counts every blood glucose event passed to ProcessEvent, with no filtering, and writes that
 * count to BgReadingsCount. Label texts are left untouched.
 */
using Valrolin.mylife.Client.Entities.Event;

namespace Valrolin.mylife.Client.Services.Reports
{
    internal class cBgReadingsCountCalculator : iBgCalculator
    {
        private int miResult;

        public void ProcessEvent(cEventBg poBgEvent)
        {
            miResult++;
        }
        public void FillResult(cStatisticsResult poResult)
        {
            poResult.BgReadingsCount = miResult;
        }

        public void SetLabelTexts(cStatisticsResult poResult)
        {
        }
    }
}
