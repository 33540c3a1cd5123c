/*
 * Holds the immutable outcome of one indicator assessment: its display name, change direction and
 * summary text, plus whether the assessment succeeded and, if not, why.
 */
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Entities;
using Valrolin.mylife.Core.Common;

namespace Valrolin.mylife.Client.Report.Code
{
    public class sDiabetesIndicator
    {
        public string ChangeSummary { get; private set; }
        public bool FlagAssessmentSuccessful { get; private set; }
        public string FailedCalculationSummary { get; private set; }
        public eDiabetesIndicatorChange IndicatorChange { get; private set; }
        public string Name { get; private set; }

        /// <summary>
        /// Callers reporting success can omit the last two arguments; failing callers pass false
        /// and a reason text.
        /// </summary>
        public sDiabetesIndicator(string pName, eDiabetesIndicatorChange pDiabetesIndicatorChange, string pIndicatorChangeSummary, bool pFlagAssessmentSuccessful = true, string pFailedCalculationSummary="")
        {
            Name = pName;
            ChangeSummary = pIndicatorChangeSummary;
            IndicatorChange = pDiabetesIndicatorChange;
            FlagAssessmentSuccessful = pFlagAssessmentSuccessful;
            FailedCalculationSummary = pFailedCalculationSummary;
        }
    }
}
