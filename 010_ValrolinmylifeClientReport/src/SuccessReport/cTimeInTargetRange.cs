/*
 * Assesses how the share of blood glucose readings inside the patient's target range moved from
 * the previous period to the current one. A public CalculateIndicator stores the options, resolves
 * the indicator name and runs EvaluateIndicator, which checks reading counts, computes both
 * percentages, compares them and then fills the summary text. Results pass between these steps
 * through private fields, so each public call overwrites the state left by the one before. Text
 * comes from a supplied resource manager and culture, or from MylifeTranslationDesigner when they
 * are not both given.
 */
using System;
using System.Collections.Generic;
using Valrolin.mylife.Client.Entities.Extensions;
using Valrolin.mylife.Client.Entities.Event;
using Valrolin.mylife.Client.Report.Code;
using System.Resources;
using Valrolin.mylife.Core.AppLanguage;
using System.Globalization;

namespace Valrolin.mylife.Client.Report.SuccessReport
{
    public class cTimeInTargetRange
    {
        public sDiabetesIndicator CalculateIndicator(sReportCalculationOptions pCalculationOptions)
        {
            moOptions = pCalculationOptions;
            mtIndicatorName = MylifeTranslationDesigner.GetString("TimeInTargetRange");
            
            EvaluateIndicator();
            return new sDiabetesIndicator(mtIndicatorName, meIndicatorChange, mtIndicatorChange,mbFlagAssessmentSuccessful, mtFailedCalculationSummary);
        }

        /// <summary>
        /// The name is looked up with the given manager directly; later text uses it only if both
        /// arguments are non-null, else the default translator.
        /// </summary>
        public sDiabetesIndicator CalculateIndicator(sReportCalculationOptions pCalculationOptions, CultureInfo poCultInfo, ResourceManager poLanguageManager)
        {
            moOptions = pCalculationOptions;            
            mtIndicatorName = poLanguageManager.GetString("TimeInTargetRange", poCultInfo);            
            EvaluateIndicator(poCultInfo, poLanguageManager);
            return new sDiabetesIndicator(mtIndicatorName, meIndicatorChange, mtIndicatorChange, mbFlagAssessmentSuccessful, mtFailedCalculationSummary);
        }

        private void EvaluateIndicator(CultureInfo poCultInfo = null, ResourceManager poLanguageManager= null)
        {
            bool withCult = (poCultInfo!=null && poLanguageManager!=null);
            // Both periods need more than MINIMUM_BG_READINGS_REQUIRED readings, so at least two
            // each with the constant at 1; this also keeps the percentage from dividing by zero.
            if (moOptions.CurrentBG.Count > MINIMUM_BG_READINGS_REQUIRED && moOptions.PreviousBG.Count > MINIMUM_BG_READINGS_REQUIRED)
            {
                mbFlagAssessmentSuccessful = true;
            }
            else
            {
                mbFlagAssessmentSuccessful = false;
            }

            if (mbFlagAssessmentSuccessful)
            {
                CalculateIndicator();
            }
            else
            {
                meIndicatorChange = eDiabetesIndicatorChange.Unknown;
            }

            if (withCult)
                FillTextFields(poCultInfo, poLanguageManager);
            else                           
                FillTextFields();
            
                            
        }

        /// <summary>
        /// Sets both percentages before comparing, since the summary text later formats them.
        /// </summary>
        private void CalculateIndicator()
        {
            mdIndicatorCurrentValue = CalculateTimeInTargetRange(moOptions.CurrentBG);
            mdIndicatorPreviousValue = CalculateTimeInTargetRange(moOptions.PreviousBG);
            meIndicatorChange = CalculateIndicatorStatusChange(mdIndicatorCurrentValue, mdIndicatorPreviousValue);
        }

        private decimal CalculateTimeInTargetRange(List<cEventBg> pcolEvents)
        {
            // Control measurements are left out of the in-range count, but the denominator counts
            // every event, control ones included.
            decimal ldTimeInRange = pcolEvents.FindAll(e => !e.IsControlMeasurement() && moOptions.Patient.PatientProfile.BgIsInTargetRange(e.Value)).Count;            
            decimal ldTotalProfiles = pcolEvents.Count;            
            // Example: 3 of 7 readings in range gives 300 / 7 = 42.857…, rounded to 42.9;
            // decimal.Round with no mode uses banker's rounding on exact midpoints.
            return decimal.Round(ldTimeInRange * 100 / ldTotalProfiles,1);
        }

        /// <summary>
        /// A higher current percentage than previous counts as Improved, a lower one as Worsened;
        /// values equal after rounding to one decimal give NoChange.
        /// </summary>
        private eDiabetesIndicatorChange CalculateIndicatorStatusChange(decimal pdCurrent, decimal pdPrevious)
        {
            if (pdPrevious < pdCurrent)
            {
                return eDiabetesIndicatorChange.Improved;
            }
            else if (pdPrevious > pdCurrent)
            {
                return eDiabetesIndicatorChange.Worsened;
            }
            else
            {
                return eDiabetesIndicatorChange.NoChange;
            }
        }
        private void FillTextFields(CultureInfo poCultInfo = null, ResourceManager poLanguageManager = null)
        {
            bool withCult = (poCultInfo != null && poLanguageManager != null);
            if (mbFlagAssessmentSuccessful)
            {
                if (withCult)
                    mtIndicatorChange = GetTimeInTargetRangeChangeSummary(poCultInfo, poLanguageManager);
                else
                    mtIndicatorChange = GetTimeInTargetRangeChangeSummary();                
            }
            else
            {
                // Failed assessments report Unknown and a not-enough-values message instead of a
                // change summary.
                meIndicatorChange = eDiabetesIndicatorChange.Unknown;
                if (withCult)
                    mtFailedCalculationSummary = poLanguageManager.GetString("NotEnoughValuesToAssessIndicator",poCultInfo);
                else
                    mtFailedCalculationSummary = MylifeTranslationDesigner.GetString("NotEnoughValuesToAssessIndicator");
            }
        }

        /// <summary>
        /// Only reached after a successful assessment, when the change is one of the three known
        /// directions; Unknown throws.
        /// </summary>
        private string GetTimeInTargetRangeChangeSummary(CultureInfo poCultInfo = null, ResourceManager poLanguageManager = null)
        {
            bool withCult = (poCultInfo != null && poLanguageManager != null);
            switch (meIndicatorChange)
            {                            
                case eDiabetesIndicatorChange.Worsened:
                    // Format arguments are the previous value first, then the current one.
                    if (withCult)
                        return string.Format(poLanguageManager.GetString("TimeInTargetRangeTrendWorsened", poCultInfo), mdIndicatorPreviousValue, mdIndicatorCurrentValue);
                    else
                        return string.Format(MylifeTranslationDesigner.GetString("TimeInTargetRangeTrendWorsened"), mdIndicatorPreviousValue, mdIndicatorCurrentValue);

                // No values are inserted for NoChange, since both would be equal.
                case eDiabetesIndicatorChange.NoChange:
                    if (withCult)
                        return poLanguageManager.GetString("TimeInTargetRangeTrendNoChange",poCultInfo);
                    else
                        return MylifeTranslationDesigner.GetString("TimeInTargetRangeTrendNoChange");

                case eDiabetesIndicatorChange.Improved:
                    if (withCult)
                        return string.Format(poLanguageManager.GetString("TimeInTargetRangeTrendImproved", poCultInfo), mdIndicatorPreviousValue, mdIndicatorCurrentValue);
                    else
                        return string.Format(MylifeTranslationDesigner.GetString("TimeInTargetRangeTrendImproved"), mdIndicatorPreviousValue, mdIndicatorCurrentValue);

                case eDiabetesIndicatorChange.Unknown:
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Readings per period must exceed this count for an assessment to run.
        /// </summary>
        private const int MINIMUM_BG_READINGS_REQUIRED = 1;
        private string mtFailedCalculationSummary = string.Empty;
        private string mtIndicatorChange = string.Empty;
        /// <summary>
        /// Overwritten on every public call before use.
        /// </summary>
        private string mtIndicatorName = "To be translated";
        /// <summary>
        /// Stays at Unknown, the default enum value, until EvaluateIndicator sets it.
        /// </summary>
        private eDiabetesIndicatorChange meIndicatorChange;
        private bool mbFlagAssessmentSuccessful;
        private decimal mdIndicatorCurrentValue;
        private decimal mdIndicatorPreviousValue;
        private sReportCalculationOptions moOptions;
    }
}
